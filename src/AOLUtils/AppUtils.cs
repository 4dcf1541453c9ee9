using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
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
        public static string ModifyProjectName(string sName, out string sModified)
        {
            throw new NotImplementedException();
        }
        public static void LogDebugInfo(string sFile, string sMsg)
        {
            throw new NotImplementedException();
        }
        public static string CheckWorkDir(string sDir)
        {
            throw new NotImplementedException();
        }
    }
}
