/*
 * File helpers for reading and writing whole text files, deleting a file, splitting line text into
 * two arrays and writing a list as lines. Reads report success with a bool and put the text in an
 * out parameter. Writes and the delete return a string that is empty on success and otherwise
 * holds the exception message, stack trace and routine name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AOLUtils
{
    public static class FileFolderUtils
    {
        public static bool GetFileContentWithEncoding(string sPath, Encoding enc, out string sContent)
        {
            sContent = "";
            try
            {
                // A missing file gives false with sContent left empty, the same as a read failure
                // caught below.
                if (!System.IO.File.Exists(sPath))
                {
                    return false;
                }
                sContent = System.IO.File.ReadAllText(sPath, enc);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool GetFileContent(string sPath, out string sContent)
        {
            return GetFileContentWithEncoding(sPath, Encoding.UTF8, out sContent);
        }
        public static string PutFileContent(string sPath, string sContent)
        {
            // new UTF8Encoding(false) writes no byte-order mark, so the file starts with the text
            // itself.
            return PutFileContentWithEncoding(sPath, new UTF8Encoding(false), sContent);
        }
        public static string PutFileContentWithEncoding(string sPath, Encoding enc, string sContent)
        {
            string sMsg = "";
            try
            {
                System.IO.File.WriteAllText(sPath, sContent, enc);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace + "\r\nRoutine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
        public static string DeleteSQLDBFiles(string sPath)
        {
            string sMsg = "";
            try
            {
                // File.Delete raises no error for a file that does not exist, so only failures
                // such as a locked file or a bad path give a message.
                System.IO.File.Delete(sPath);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace + "\r\nRoutine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
        public static string FileTo2Arrays(string sContent, bool bTrim, out int iCount, out string[] arrTIDs, out string[] arrValues)
        {
            // Each non-blank line is "TID or name;value[;more fields]"; the first two fields go to
            // the arrays. bTrim true trims blanks around the fields.
            List<string> lstTID = new List<string>();
            List<string> lstValue = new List<string>();
            string[] arrField;

            // Splitting on both CR and LF with empty entries removed handles CRLF, LF and CR line
            // ends; null content gives zero entries.
            foreach (string sLine in (sContent ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (sLine.Trim() == "")
                {
                    continue;
                }
                arrField = sLine.Split(new string[] { AOLConstants.StringSemicolon }, StringSplitOptions.None);
                lstTID.Add(bTrim ? arrField[0].Trim() : arrField[0]);
                // Example: "101; 3.5 ;x" with bTrim gives "101" and "3.5"; a line with no
                // separator gives the value "", so both arrays always grow together.
                lstValue.Add(arrField.Length < 2 ? "" : (bTrim ? arrField[1].Trim() : arrField[1]));
            }
            iCount = lstTID.Count;
            arrTIDs = lstTID.ToArray();
            arrValues = lstValue.ToArray();
            return "";
        }
        public static string ListToFile(List<string> lst, string sPath)
        {
            // Every line ends in CRLF, e.g. ["a","b"] writes "a\r\nb\r\n"; an empty list writes
            // one CRLF.
            return PutFileContent(sPath, String.Join("\r\n", lst) + "\r\n");
        }
    }
}
