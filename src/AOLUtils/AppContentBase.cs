using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public partial class AppContentBase
    {
        public static string ProjectName { get; set; }
        public static string ProjectPath { get; set; }
        public static string ProjectTopDir { get; set; }
        public static string RunInfoDBPathName { get; set; }
        public static string AOLSysWorkDir { get; set; }
        public static int ProcessID { get; set; }
        public static AOLAppTypeEnum AOLApplicationType { get; set; }
        public static IAOLProject theAOLProject;
        public const string vbCrLf = "";
        public static string m_fnSSDLog;
        public static string m_fnSSDLstIOLog;
        public static int m_MaxLogFileSize;
        public static short m_MessageLevel;
        public const short MessageLevelValueUserInfo = 0;
        public static short m_DisableCimio;
        public static float m_SSColFreq;
        public static float m_SSCalcFreq;
        public static short m_SSDevStatFlag;
        public static short m_SSMaxBadTags;
        public static short m_SSMaxBadValues;
        public static short m_SSFlatLineCount;
        public static int m_NumDataPoints;
        public static int m_CurrentTrendID;
        public static int m_CurrentTrendCount;
        public static float m_SteadyState;
        public static float m_RampSS;
        public static int m_NBadOpt;
        public static int m_NBadRpt;
        public static string m_HO_Prt;
        public static string m_HR_Prt;
        public static string m_RO_Prt;
        public static string m_RR_Prt;
        public static string m_SO_Prt;
        public static string m_SR_Prt;
        public static double m_MaximumVariation;
        public static double m_MaximumDeviation;
        public static float[] m_arrHeavy;
        public static float[] m_arrLight;
        public static double[] m_arrSSPV;
        public static List<string> m_lstExplanationForSolutionSteadyState;
        public static List<string> m_lstExplanationForRampSteadyState;
        public static Dictionary<string, TagCVTB> m_dicTIDTagCVTB;
        public static List<string> m_lstTagCVTBTID;
        public static Dictionary<string, TagInSsd> m_dicTIDTagInSsd;
        public static List<string> m_lstTIDOfTagInSsd;
        public static Dictionary<string, string> m_dicTagNameUTID;
        public static Dictionary<string, AOLVar> m_dicVIDVar;
        public static List<string> m_lstVID;
        public static Dictionary<string, object> m_dicTIDFormulaTag;
        public static List<string> m_lstFormulaTID;
        public static List<string> m_lstSSDTagTID;
        public static List<string> m_lstAvgTagTID;
        public static List<string> m_lstHNonSSTagTID;
        public static List<string> m_lstTNonSSTagTID;
        public static List<string> m_lstSNonSSTagTID;
        public static string InitializeNextRelatedNames(bool bFlag)
        {
            throw new NotImplementedException();
        }
        public static string GetAOLSysWorkDir(out string sParentDir)
        {
            throw new NotImplementedException();
        }
        public void Initialize()
        {
            throw new NotImplementedException();
        }
    }
}
