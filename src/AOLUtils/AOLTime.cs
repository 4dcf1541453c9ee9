using System;
using System.Globalization;

namespace AOLUtils
{
    public static class AOLTime
    {
        public static string AOLTimeStamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string TimeAsFileFolderNameSuffix()
        {
            return DateTime.Now.ToString("_yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture);
        }

        public static double MonthStart(double dOADate)
        {
            DateTime dt = DateTime.FromOADate(dOADate);
            return new DateTime(dt.Year, dt.Month, 1).ToOADate();
        }

        public static double LastMonthStart(double dOADate)
        {
            return DateTime.FromOADate(MonthStart(dOADate)).AddMonths(-1).ToOADate();
        }

        // A DCS keeps a date as the number yyMMdd (years 2000-2099) and a time as HHmmss.
        // Mode 1 turns such a pair into "yyyy-MM-dd" and "HH:mm:ss"; a date of 0 or less gives
        // empty texts.
        public static void AOLDcsDTm(int iMode, ref float fDate, ref float fTime, ref string sDate, ref string sTime)
        {
            if (iMode != 1)
            {
                return;
            }
            sDate = "";
            sTime = "";
            if (fDate <= 0)
            {
                return;
            }
            int iDate = (int)Math.Round(fDate);
            int iTime = (int)Math.Round(fTime);
            sDate = String.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00}", 2000 + iDate / 10000, iDate / 100 % 100, iDate % 100);
            sTime = String.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", iTime / 10000, iTime / 100 % 100, iTime % 100);
        }
    }
}
