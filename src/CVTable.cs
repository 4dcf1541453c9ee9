using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace WelveNex
{
    public static class CVTable
    {
        public static string SynCVTBandEngTags(string sTIDs)
        {
            throw new NotImplementedException();
        }
        public static string TagValFromProcValTable()
        {
            throw new NotImplementedException();
        }
        public static string DumpTagValsToFile(string sPw, string sNameFilter, short iTagTypeFilter, bool bUseAvgVal, bool bDisplayResults, bool bForProjectExport, out string sFileContent)
        {
            throw new NotImplementedException();
        }
        public static string LoadTagValsFromArray(string sPw, string[] arrS0, string[] arrS1, string sCulture)
        {
            throw new NotImplementedException();
        }
        public static string GetAllRTInfo(out string sTIDs, out string sTagVals, out string sQualities, out string sAvgVals, out string sAvgQuals, out string sSSDevs, out string sSSIndicators, out string sSSQuals, out string sCharVals, out bool bLocked)
        {
            throw new NotImplementedException();
        }
        public static string LoadTags(SqlConnection cn)
        {
            throw new NotImplementedException();
        }
        public static string LoadVars(SqlConnection cn)
        {
            throw new NotImplementedException();
        }
        public static string CreProcVals(string sCliPCName)
        {
            throw new NotImplementedException();
        }
    }
}
