using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class AOLConstants
    {
        public const string StringQualB = "B";
        public const string StringSemicolon = ";";
        public const string StringTab = "\t";
        public const string StringTabForBCP = "\t";
        public const string ObsoleteDelimiter = "\t";
        public static readonly string[] StringArrayNewLine = { "\r\n" };
        public static readonly char[] CharTabArray = { '\t' };
        public static readonly CultureInfo Culture_enUS = CultureInfo.GetCultureInfo("en-US");
        public const string SigRmpOnOff = "SigRmpOnOff";
        public const short AOLSigReadIO = 1;
        public const short AOLSigWriteIO = 2;

        // Slots of PullInfoFromDataServer's signal value array, in the order it fills them.
        public const int Index_DS_Data_SigSSPrint = 0;
        public const int Index_DS_Data_SigResolveSS = 1;
        public const int Index_DS_Data_SigForceSS = 2;
        public const int Index_DS_Data_SigApoWakeUp = 3;
        public const int Index_DS_Data_SigReadSup = 4;
        public const int Index_DS_Data_SigWriteSup = 5;
        public const int Index_DS_Data_SigRmpOnOff = 6;
        public const int Index_DS_Data_SigOptDate = 7;
        public const int Index_DS_Data_SigOptTime = 8;
        public const int Index_DS_Data_SigFullDate = 9;
        public const int Index_DS_Data_SigFullTime = 10;
        public const int Index_DS_Data_SigRmpDate = 11;
        public const int Index_DS_Data_SigRmpTime = 12;
        public const int Index_DS_Data_SigApoStatus = 13;
        public const int Index_DS_Data_SteadyState = 14;
        public const int Index_DS_Data_RampSS = 15;
        public const int Index_DS_Data_DoXMLForAW = 16;
        public const int Index_DS_Data_PDBackInUseForReading = 17;

        // Names of a variable's tag links (the AOLVar members and Vars columns holding a TID),
        // as the Linktype of its tags in ProcessValues.
        public static List<string> m_lstVarLinkFldName = new List<string>();
        // Text of each value of the SigApoStatus signal.
        public static Dictionary<int, string> m_dicApoStatusText = new Dictionary<int, string>();

        public static void InitTTVTMTLinkFldName()
        {
            m_lstVarLinkFldName.Clear();
            m_lstVarLinkFldName.AddRange(new string[] { "TargetTag", "RTOResultsValue", "FCaseOutTag", "ShadowPrice", "ActiveConstraint",
                "RTOResultsMove", "ImplFlag", "ImplMove", "ImplTarget", "CtrlLastUpdateTime1", "CtrlLastUpdateTime2", "DMCPUpdateFlag" });
        }

        public static void SetApoStTxt()
        {
            m_dicApoStatusText.Clear();
            m_dicApoStatusText[0] = "Idle";
            m_dicApoStatusText[1] = "Running";
            m_dicApoStatusText[2] = "Steady state";
            m_dicApoStatusText[3] = "Not steady";
            m_dicApoStatusText[4] = "Error";
        }
    }
}
