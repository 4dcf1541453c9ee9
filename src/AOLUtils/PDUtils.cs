/*
 * Keeps one process-data helper per data source name and writes single current values through it.
 * WriteCurrentValue gets the helper, makes sure it is connected, then sends a one-element TagPDIO
 * list. Each step returns an error string, and the first non-empty one ends the call with the
 * routine name appended.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AOLUtils
{
    public static class PDUtils
    {
        private static Dictionary<string, ProcessDataHelperBase> m_dicDSNameUPDHelper = new Dictionary<string, ProcessDataHelperBase>();

        // One helper per data source, made on first use and kept.
        public static string GetProcessDataHelper(string sDataSource, out ProcessDataHelperBase pdHelper)
        {
            string sReturn = "";
            pdHelper = null;
            try
            {
                lock (m_dicDSNameUPDHelper)
                {
                    // Keys are upper-cased, so "Hist1" and "HIST1" share one helper; a null name
                    // throws and comes back as a message.
                    if (!m_dicDSNameUPDHelper.TryGetValue(sDataSource.ToUpper(), out pdHelper))
                    {
                        // Every new helper is a PlantHistorian, whatever the source name.
                        pdHelper = new PlantHistorian();
                        m_dicDSNameUPDHelper.Add(sDataSource.ToUpper(), pdHelper);
                    }
                }
            }
            catch (Exception ex)
            {
                sReturn = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sReturn;
        }

        public static string WriteCurrentValue(string sDataSource, string sTagName, TagDataType eType, float fValue, string sCharVal)
        {
            string sReturn = "";
            try
            {
                ProcessDataHelperBase pdHelper;
                bool bLiveDataJustFetched;
                sReturn = GetProcessDataHelper(sDataSource, out pdHelper);
                if (sReturn != "")
                    goto NormalReturn;
                sReturn = pdHelper.ConnectToDataSourceIfNotYet(sDataSource, out bLiveDataJustFetched);
                // A connect call that returns no error but reports no live data just fetched still
                // counts as a failure, with the helper's DSConnectionError as the message.
                if (sReturn == "" && !bLiveDataJustFetched)
                    sReturn = pdHelper.DSConnectionError;
                if (sReturn != "")
                    goto NormalReturn;
                sReturn = pdHelper.WriteCurrentValues(sDataSource, new List<TagPDIO> { new TagPDIO { TagName = sTagName, DataType = eType, Value = fValue, CharVal = sCharVal } });
            }
            catch (Exception ex)
            {
                sReturn = ex.Message + "\r\n" + ex.StackTrace;
            }
        NormalReturn:
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sReturn;
        }
    }
}
