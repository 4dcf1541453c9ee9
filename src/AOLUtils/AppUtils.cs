/*
 * Small project-name and folder helpers that return "" on success or an error message with the
 * routine's name appended. The class also holds static model-type and solution-mode settings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace AOLUtils
{
    public static class AppUtils
    {
        public static short m_EOModelType;
        public static short m_Case1_Solution_Mode;
        public static short m_Case2_Solution_Mode;
        public static string m_HEOCase1_Solution_Mode;
        public static string m_HEOCase2_Solution_Mode;
        // Folder-safe form of a project name: every character but letters, digits, "-", "_" and
        // "." becomes "_".
        public static string ModifyProjectName(string sName, out string sModified)
        {
            string sMsg = "";
            sModified = "";
            try
            {
                StringBuilder sb = new StringBuilder();
                // Leading and trailing blanks are dropped first, and letters outside ASCII are
                // kept because Char.IsLetterOrDigit accepts them, so " My Unit#2 " becomes
                // "My_Unit_2".
                foreach (char c in sName.Trim())
                {
                    sb.Append(Char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : '_');
                }
                sModified = sb.ToString();
                // A blank name, or one made only of dots such as "..", is rejected, though
                // sModified still holds the mapped text.
                if (sModified == "" || sModified.Trim('.') == "")
                {
                    sMsg = "Invalid project name: \"" + sName + "\"";
                }
            }
            catch (Exception ex)
            {
                // A null name throws in Trim and comes back as this message.
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }

        public static void LogDebugInfo(string sFile, string sMsg)
        {
            MessageUtils.LogMessage(sFile, sMsg);
        }

        public static string CheckWorkDir(string sDir)
        {
            string sMsg = "";
            try
            {
                // A null or empty folder is an error, while a folder that already exists is
                // accepted as it is.
                if (String.IsNullOrEmpty(sDir))
                {
                    sMsg = "No work folder is given.";
                }
                else
                {
                    Directory.CreateDirectory(sDir);
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
    }
}
