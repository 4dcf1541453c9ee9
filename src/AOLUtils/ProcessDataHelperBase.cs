using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public class ProcessDataHelperBase
    {
        public string DSConnectionError { get; set; }
        public string ConnectToDataSourceIfNotYet(string sDataSource, out bool bLiveDataJustFetched)
        {
            throw new NotImplementedException();
        }
        public string GetMultipleTagsHistory(List<Tuple<string, string>> lstTagNameUDataSource, DateTime dtStart, DateTime dtEnd, int iMaxValues, List<Tuple<string, string, List<HistorianValueQuality>>> lstResults)
        {
            throw new NotImplementedException();
        }
        public string ReadCurrentValues(string sDataSource, Dictionary<string, TagPDIO> dicTagNameUTagPDIO)
        {
            throw new NotImplementedException();
        }
        public string WriteCurrentValues(string sDataSource, List<TagPDIO> lstTagPDIO)
        {
            throw new NotImplementedException();
        }
    }
}
