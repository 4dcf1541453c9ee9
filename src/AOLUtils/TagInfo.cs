/*
 * Carries one tag's run-time data between server and client: value, quality, average and
 * steady-state results, plus configuration members from Description through ULimitClampFlag. Every
 * member is an auto-property, so an instance is plain data with no behaviour of its own. It
 * implements ITagInfo, which lets callers handle it through that interface.
 */
using System;

namespace AOLUtils
{
    // A tag's run-time data (and, on request, configuration) as a client reads or sets it;
    // passed by value over remoting.
    [Serializable]
    public class TagInfo : ITagInfo
    {
        public int TID { get; set; }
        /// <summary>
        /// Flag from the caller asking for the configuration members to be included along with the
        /// run-time data.
        /// </summary>
        public bool RequireCfgInfo { get; set; }
        public float FValue { get; set; }
        public short Qual { get; set; }
        public string SsdQual { get; set; }
        public string CharVal { get; set; }
        /// <summary>
        /// TagType is typed as TagTypeConst here, while TagCVTB and the CVTB type list keep it as a
        /// short.
        /// </summary>
        public TagTypeConst TagType { get; set; }
        public float Average { get; set; }
        public short AvgQual { get; set; }
        public short SSDevStatFlag { get; set; }
        public float SSDev { get; set; }
        public float SsdIndicator { get; set; }
        public int SSTimeSpan { get; set; }
        public int AveragePeriod { get; set; }
        public short ValueDataType { get; set; }
        public string Description { get; set; }
        public string CIMIODevice { get; set; }
        public string CIMIOSource { get; set; }
        public string CIMIOUnit { get; set; }
        public string CIMIOFormat { get; set; }
        public string DataSource { get; set; }
        public bool UseDSForOnline { get; set; }
        public double LowLimit { get; set; }
        public double UpperLimit { get; set; }
        public short LLimitClampFlag { get; set; }
        public short ULimitClampFlag { get; set; }
    }
}
