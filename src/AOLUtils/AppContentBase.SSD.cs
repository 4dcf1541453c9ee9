using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace AOLUtils
{
    public partial class AppContentBase
    {
        public static void ReinitializeTrendIDAndCound()
        {
            throw new NotImplementedException();
        }
        public static void ClearNonSsCols()
        {
            throw new NotImplementedException();
        }
        public static void ReInitSections()
        {
            throw new NotImplementedException();
        }
        public static void CalcSectionSS()
        {
            throw new NotImplementedException();
        }
        public static void EvaluateAllFormula(string sArg, string sLogFile)
        {
            throw new NotImplementedException();
        }
        public static int GetWinLen(int iMinutes)
        {
            throw new NotImplementedException();
        }
    }
}
