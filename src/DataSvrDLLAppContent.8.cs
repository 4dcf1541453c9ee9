using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using AOLUtils;
using AOLLocalization.Properties;

namespace WelveNex
{
    public partial class DataSvrDLLAppContent : ClientAppContent
    {
        public static string LoadSections(SqlConnection cn)
        {
            throw new NotImplementedException();
        }
        public static void GenCfgXMLForAW()
        {
            throw new NotImplementedException();
        }
        public static void SaveFileForRtoWatchToDisk()
        {
            throw new NotImplementedException();
        }
        public static void GetExlcudedOunt(out int iNeh, out int iNeavg, out int iNehor, out int iNehtd, out int iNehsd)
        {
            throw new NotImplementedException();
        }
        public static string GetSectionSSDRpt(out string sRes)
        {
            throw new NotImplementedException();
        }
    }
}
