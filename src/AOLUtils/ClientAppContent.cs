using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public class ClientAppContent : AppContentBase
    {
        public const int TIDBuffer = 0;
        public static string SetArraysPreScanCC(out bool[] arrPreScanCC)
        {
            throw new NotImplementedException();
        }
        public static string Engine_Next_LockerFilePathName;
        public static string SSD_Next_LockerFilePathName;
        public static string m_EngRTConfigDataFilePathName_Next;
        public static string m_EngRTConfigLogFilePathName_Next;
        public static short m_ConnectListSize;
        public static string m_CimioSmartDesc;
        public static string m_CimioSmartUnits;
        public static string m_CimioAGDesc;
        public static string m_CimioAGUnits;
        public static short m_DebugPrintLevel;
        public static short m_TreatSuspectedAsGood;
        public static bool m_bOneRTOModelOnly;
        public static string WaitForLokcerFileToDisappear(string sEngineLocker, string sSSDLocker, out bool bCfgDBChanged)
        {
            throw new NotImplementedException();
        }
        public string ConfigDBConsistencyCheck(string sProjectName, SqlConnection cn, string sPw, string sClientFolderName, ref List<string> listRes, bool[] arrPreScanCC, bool bCfgClientFolderChanged, out int[] nErrors)
        {
            throw new NotImplementedException();
        }
    }
}
