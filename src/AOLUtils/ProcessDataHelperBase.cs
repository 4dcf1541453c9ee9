/*
 * Base class for process-data helpers: subclasses connect, read history, write values and read raw
 * current values, and the base class adds limit clamping on top of the raw read.
 */
using System;
using System.Collections.Generic;

namespace AOLUtils
{
    // A connection to one process-data source (historian); PDUtils.GetProcessDataHelper makes them.
    public abstract class ProcessDataHelperBase
    {
        public string DSConnectionError { get; protected set; }
        public abstract string ConnectToDataSourceIfNotYet(string sDataSource, out bool bLiveDataJustFetched);
        public abstract string GetMultipleTagsHistory(List<Tuple<string, string>> lstTagNameUDataSource, DateTime dtStart, DateTime dtEnd, int iMaxValues, List<Tuple<string, string, List<HistorianValueQuality>>> lstResults);
        public abstract string WriteCurrentValues(string sDataSource, List<TagPDIO> lstTagPDIO);
        protected abstract string ReadSourceValues(string sDataSource, Dictionary<string, TagPDIO> dicTagNameUTagPDIO);

        // Reads each tag's current value and quality, clamped to the tag's limits as the CVTB takes them.
        public string ReadCurrentValues(string sDataSource, Dictionary<string, TagPDIO> dicTagNameUTagPDIO)
        {
            // A read error stops the call before any clamping and is returned unchanged.
            string sReturn = ReadSourceValues(sDataSource, dicTagNameUTagPDIO);
            string sTID;
            if (sReturn != "")
                return sReturn;
            foreach (KeyValuePair<string, TagPDIO> kv in dicTagNameUTagPDIO)
            {
                // Only tags found in AppContentBase's name-to-TID map are clamped; others keep
                // their raw values. The ref arguments change the TagPDIO objects held in the
                // dictionary, so the caller sees the clamped results.
                if (AppContentBase.m_dicTagNameUTID.TryGetValue(kv.Key, out sTID))
                    AppContentBase.ClampToLimits(AppContentBase.m_dicTIDTagCVTB[sTID], ref kv.Value.Value, ref kv.Value.ValQual);
            }
            return "";
        }
    }
}
