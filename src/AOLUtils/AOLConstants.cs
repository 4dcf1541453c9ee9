using System.Collections.Generic;
using System.Globalization;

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

        // Slots of PullInfoFromDataServer's signal value array, in the order it fills them, after the
        // model-wise status signals of AOLSystemHelper.m_nvcSigNameWithStatID in slots 0-2.
        public const int Index_DS_Data_SigSSPrint = 3;
        public const int Index_DS_Data_SigResolveSS = 4;
        public const int Index_DS_Data_SigForceSS = 5;
        public const int Index_DS_Data_SigApoWakeUp = 6;
        public const int Index_DS_Data_SigReadSup = 7;
        public const int Index_DS_Data_SigWriteSup = 8;
        public const int Index_DS_Data_SigRmpOnOff = 9;
        public const int Index_DS_Data_SigOptDate = 10;
        public const int Index_DS_Data_SigOptTime = 11;
        public const int Index_DS_Data_SigFullDate = 12;
        public const int Index_DS_Data_SigFullTime = 13;
        public const int Index_DS_Data_SigRmpDate = 14;
        public const int Index_DS_Data_SigRmpTime = 15;
        public const int Index_DS_Data_SigApoStatus = 16;
        public const int Index_DS_Data_SteadyState = 17;
        public const int Index_DS_Data_RampSS = 18;
        public const int Index_DS_Data_DoXMLForAW = 19;
        public const int Index_DS_Data_PDBackInUseForReading = 20;

        // Names of a variable's tag links (the AOLVar members and Vars columns holding a TID),
        // as the Linktype of its tags in ProcessValues.
        public static List<string> m_lstVarLinkFldName = new List<string>();

        public static void InitTTVTMTLinkFldName()
        {
            m_lstVarLinkFldName.Clear();
            m_lstVarLinkFldName.AddRange(new string[] { "TargetTag", "RTOResultsValue", "FCaseOutTag", "ShadowPrice", "ActiveConstraint",
                "RTOResultsMove", "ImplFlag", "ImplMove", "ImplTarget", "CtrlLastUpdateTime1", "CtrlLastUpdateTime2", "DMCPUpdateFlag" });
        }

        public static void SetApoStTxt()
        {
            // The data server shows no status texts: there is nothing to set up.
        }
    }
}
