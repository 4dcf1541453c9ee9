using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace AOLUtils
{
    // One tag section: filled by LoadSections, counted by CalcSSDev, judged by CalcSectionSS.
    public class SectionSS
    {
        public int SectionID;
        public string SectionName;
        public bool Excluded;
        public int NBadOpt;
        public int NBadRpt;
        public bool OptSS;
        public bool RampSS;
    }

    public partial class AppContentBase
    {
        public static Dictionary<int, SectionSS> m_dicSectionIDSection = new Dictionary<int, SectionSS>();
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
