using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class AOLTime
    {
        public static string AOLTimeStamp()
        {
            throw new NotImplementedException();
        }
        public static string TimeAsFileFolderNameSuffix()
        {
            throw new NotImplementedException();
        }
        public static double MonthStart(double dOADate)
        {
            throw new NotImplementedException();
        }
        public static double LastMonthStart(double dOADate)
        {
            throw new NotImplementedException();
        }
        public static void AOLDcsDTm(int iMode, ref float fDate, ref float fTime, ref string sDate, ref string sTime)
        {
            throw new NotImplementedException();
        }
    }
}
