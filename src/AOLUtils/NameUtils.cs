using System;
using System.Text.RegularExpressions;

namespace AOLUtils
{
    public static class NameUtils
    {
        // A variable's name in the run-info DB carries the prefix "V<VID>:" (see VarPrefix).
        public static string VarPrefix(string sVID)
        {
            return "V" + sVID + ":";
        }

        // Strips the prefix from sName and gives its VID in sVID ("" when sName has no prefix).
        public static string RemoveVarPrefix(ref string sName, ref string sVID)
        {
            string sMsg = "";
            try
            {
                sVID = "";
                Match xMatch = Regex.Match(sName ?? "", @"^V(\d+):(.*)$", RegexOptions.Singleline);
                if (xMatch.Success)
                {
                    sVID = xMatch.Groups[1].Value;
                    sName = xMatch.Groups[2].Value;
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            return sMsg;
        }
    }
}
