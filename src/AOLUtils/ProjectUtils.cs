/*
 * Checks a database data file path and reports any problem as message text instead of throwing. An
 * empty return means the path is rooted, ends in .mdf in any letter case, and names a folder that
 * exists.
 */
using System;
using System.IO;

namespace AOLUtils
{
    public static class ProjectUtils
    {
        // A usable data file name is a full path to an .mdf file in an existing folder.
        public static string CheckDataFileFullName(string sDataFilePathName)
        {
            string sMsg = "";
            try
            {
                if (string.IsNullOrEmpty(sDataFilePathName) || !Path.IsPathRooted(sDataFilePathName) ||
                    !string.Equals(Path.GetExtension(sDataFilePathName), ".mdf", StringComparison.OrdinalIgnoreCase))
                {
                    sMsg = "\"" + sDataFilePathName + "\" is not the full path of a database data file (.mdf).";
                }
                else if (!Directory.Exists(Path.GetDirectoryName(sDataFilePathName)))
                {
                    sMsg = "The folder of database file \"" + sDataFilePathName + "\" does not exist.";
                }
            }
            catch (Exception ex)
            {
                // An exception from the path or folder checks comes back as text with its stack
                // trace.
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            return sMsg;
        }
    }
}
