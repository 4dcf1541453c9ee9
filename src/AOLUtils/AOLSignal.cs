using System;
using System.Collections.Generic;

namespace AOLUtils
{
    public class AOLSignal
    {
        // The signals the data server knows: upper-case name -> (name, default value, source flag,
        // model-wise).
        // Source flag D (or B): read from the DCS; A: written out by the data server (write-back).
        // The request signals (SigInitSS, SigForceSS, SigResolveSS) are A: a client sets them and
        // the cycle writes them back as 0 once served.
        public static readonly Dictionary<string, Tuple<string, float, string, bool>> m_dicSigNameUDef = NewSigDefs(
            "SigInitSS", 0f, "A", false, "SigSSPrint", 0f, "D", false, "SigForceSS", 0f, "A", false,
            "SigResolveSS", 0f, "A", false, "SigWriteSup", 0f, "D", false, "SigReadSup", 0f, "D", false,
            "SigApoWakeUp", 0f, "D", false, "SigApoStatus", 0f, "D", false, "SigSSDetect", 0f, "A", false,
            "SigRmpSSDetect", 0f, "A", false, "SigRunMode", 0f, "A", false, "SigPcntSSLast24", 0f, "A", false,
            "SigPcntSSCurMon", 0f, "A", false, "SigPcntSSLastMon", 0f, "A", false,
            "SigOptStat", 0f, "D", true, "SigFullStat", 0f, "D", true, "SigRmpStat", 0f, "D", true,
            "SigRmpOnOff", 0f, "D", true, "SigOptDate", 0f, "D", true, "SigOptTime", 0f, "D", true,
            "SigFullDate", 0f, "D", true, "SigFullTime", 0f, "D", true, "SigRmpDate", 0f, "D", true,
            "SigRmpTime", 0f, "D", true);

        public string Name;
        public int TID;
        public AOLSignal(string sName)
        {
            Tuple<string, float, string, bool> xDef;
            if (!m_dicSigNameUDef.TryGetValue(sName.ToUpper(), out xDef))
            {
                throw new ArgumentException("Unknown signal " + sName + ".");
            }
            Name = sName;
            SrcFlag = xDef.Item3;
        }
        public int MID;
        public string SrcFlag;
        public short DcsFlag;

        private static Dictionary<string, Tuple<string, float, string, bool>> NewSigDefs(params object[] arrDefs)
        {
            Dictionary<string, Tuple<string, float, string, bool>> dicDefs = new Dictionary<string, Tuple<string, float, string, bool>>();
            for (int i = 0; i < arrDefs.Length; i += 4)
            {
                dicDefs.Add(((string)arrDefs[i]).ToUpper(), Tuple.Create((string)arrDefs[i], (float)arrDefs[i + 1], (string)arrDefs[i + 2], (bool)arrDefs[i + 3]));
            }
            return dicDefs;
        }
    }
}
