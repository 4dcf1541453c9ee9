// Stand-in for the plant's process-data historians (the ProcessDataHelperBase that the product's
// PDUtils makes per data source). Each data source is a plant file (PlantFile.cs): its current
// values are each tag's last line, its history the lines in a time range, and a write appends a
// line. A missing file is a data source that cannot be reached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AOLUtils
{
    public class PlantHistorian : ProcessDataHelperBase
    {
        public override string ConnectToDataSourceIfNotYet(string sDataSource, out bool bLiveDataJustFetched)
        {
            bLiveDataJustFetched = System.IO.File.Exists(PlantFile.FilePathName(sDataSource));
            DSConnectionError = bLiveDataJustFetched ? "" : NotFound(sDataSource);
            return "";
        }

        public override string GetMultipleTagsHistory(List<Tuple<string, string>> lstTagNameUDataSource, DateTime dtStart, DateTime dtEnd, int iMaxValues, List<Tuple<string, string, List<HistorianValueQuality>>> lstResults)
        {
            string sReturn = "";
            try
            {
                float fValue;
                foreach (Tuple<string, string> tagSource in lstTagNameUDataSource)
                {
                    List<PlantSample> lstSamples = PlantFile.ReadSamples(tagSource.Item2);
                    if (lstSamples == null)
                    {
                        sReturn = NotFound(tagSource.Item2);
                        goto NormalReturn;
                    }
                    List<HistorianValueQuality> lstValues = new List<HistorianValueQuality>();
                    foreach (PlantSample s in lstSamples.Where(s => string.Equals(s.Tag, tagSource.Item1, StringComparison.OrdinalIgnoreCase)
                        && s.Time >= dtStart && s.Time <= dtEnd).OrderBy(s => s.Time).Take(iMaxValues))
                    {
                        if (PlantFile.ParseValue(s.Value, out fValue))
                            lstValues.Add(new HistorianValueQuality { TimeStamp = s.Time, Value = fValue, Quality = QualUtils.QualInt2C(s.Qual) });
                    }
                    lstResults.Add(Tuple.Create(tagSource.Item1, tagSource.Item2, lstValues));
                }
            }
            catch (Exception ex)
            {
                sReturn = ex.Message + "\r\n" + ex.StackTrace;
            }
        NormalReturn:
            return sReturn == "" ? "" : sReturn + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
        }

        // A tag with no line gets bad quality; a numeric tag whose value does not parse too.
        protected override string ReadSourceValues(string sDataSource, Dictionary<string, TagPDIO> dicTagNameUTagPDIO)
        {
            string sReturn = "";
            try
            {
                List<PlantSample> lstSamples = PlantFile.ReadSamples(sDataSource);
                if (lstSamples == null)
                {
                    sReturn = NotFound(sDataSource);
                    goto NormalReturn;
                }
                foreach (KeyValuePair<string, TagPDIO> kv in dicTagNameUTagPDIO)
                {
                    PlantSample sample = PlantFile.Latest(lstSamples, kv.Key);
                    TagPDIO tag = kv.Value;
                    tag.ValQual = 1;
                    if (sample == null)
                        continue;
                    tag.CharVal = sample.Value;
                    if (PlantFile.ParseValue(sample.Value, out tag.Value) || tag.DataType == TagDataType.String)
                        tag.ValQual = sample.Qual;
                }
            }
            catch (Exception ex)
            {
                sReturn = ex.Message + "\r\n" + ex.StackTrace;
            }
        NormalReturn:
            return sReturn == "" ? "" : sReturn + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
        }

        // The data server hands in good values only.
        public override string WriteCurrentValues(string sDataSource, List<TagPDIO> lstTagPDIO)
        {
            string sReturn = "";
            try
            {
                List<PlantSample> lstSamples = lstTagPDIO.Select(t => new PlantSample
                {
                    Tag = t.TagName,
                    Value = t.DataType == TagDataType.String ? t.CharVal : PlantFile.FormatValue(t.Value),
                    Qual = (short)DataQuality.Good
                }).ToList();
                if (!PlantFile.Append(sDataSource, lstSamples))
                    sReturn = NotFound(sDataSource);
            }
            catch (Exception ex)
            {
                sReturn = ex.Message + "\r\n" + ex.StackTrace;
            }
            return sReturn == "" ? "" : sReturn + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
        }

        private static string NotFound(string sDataSource)
        {
            return "Data source file " + PlantFile.FilePathName(sDataSource) + " does not exist.";
        }
    }
}
