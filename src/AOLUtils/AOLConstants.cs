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
        public const string StringQualB = "";
        public const string StringSemicolon = "";
        public const string StringTab = "";
        public const string StringTabForBCP = "";
        public const string ObsoleteDelimiter = "";
        public static string[] StringArrayNewLine;
        public static char[] CharTabArray;
        public static CultureInfo Culture_enUS;
        public const string SigRmpOnOff = "";
        public const short AOLSigReadIO = 0;
        public const short AOLSigWriteIO = 0;
        public const int Index_DS_Data_SigSSPrint = 0;
        public const int Index_DS_Data_SigResolveSS = 0;
        public const int Index_DS_Data_SigForceSS = 0;
        public const int Index_DS_Data_SigApoWakeUp = 0;
        public const int Index_DS_Data_SigReadSup = 0;
        public const int Index_DS_Data_SigWriteSup = 0;
        public const int Index_DS_Data_SigRmpOnOff = 0;
        public const int Index_DS_Data_SigOptDate = 0;
        public const int Index_DS_Data_SigOptTime = 0;
        public const int Index_DS_Data_SigFullDate = 0;
        public const int Index_DS_Data_SigFullTime = 0;
        public const int Index_DS_Data_SigRmpDate = 0;
        public const int Index_DS_Data_SigRmpTime = 0;
        public const int Index_DS_Data_SigApoStatus = 0;
        public const int Index_DS_Data_SteadyState = 0;
        public const int Index_DS_Data_RampSS = 0;
        public const int Index_DS_Data_DoXMLForAW = 0;
        public const int Index_DS_Data_PDBackInUseForReading = 0;
        public static void InitTTVTMTLinkFldName()
        {
            throw new NotImplementedException();
        }
        public static void SetApoStTxt()
        {
            throw new NotImplementedException();
        }
    }
}
