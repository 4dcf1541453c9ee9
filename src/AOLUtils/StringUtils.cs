using System;

namespace AOLUtils
{
    public static class StringUtils
    {
        public static string ExtractContentAndCulture(string sInput, out string sContent, out string sCulture)
        {
            // A saved tag-value file starts with "Culture=<culture name>"; without that line the
            // numbers are taken as en-US.
            string sFirstLine;
            int iEnd;

            sContent = sInput ?? "";
            sCulture = "en-US";
            iEnd = sContent.IndexOf('\n');
            sFirstLine = (iEnd < 0 ? sContent : sContent.Substring(0, iEnd)).Trim();
            if (sFirstLine.StartsWith("Culture=", StringComparison.OrdinalIgnoreCase))
            {
                sCulture = sFirstLine.Substring("Culture=".Length).Trim();
                sContent = iEnd < 0 ? "" : sContent.Substring(iEnd + 1);
            }
            return "";
        }
    }
}
