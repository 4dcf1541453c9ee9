/*
 * Describes one tag's record, passed by ref to IAOLDataServer.GetTagInfo. It holds the tag's TID,
 * current value and qualities, average, SSD figures, data type, description, data source and clamp
 * limits. Quality is a short in Qual and AvgQual but a string in SsdQual.
 */
namespace AOLUtils
{
    public interface ITagInfo
    {
        int TID { get; set; }
        bool RequireCfgInfo { get; set; }
        float FValue { get; set; }
        short Qual { get; set; }
        string SsdQual { get; set; }
        string CharVal { get; set; }
        TagTypeConst TagType { get; set; }
        float Average { get; set; }
        short AvgQual { get; set; }
        short SSDevStatFlag { get; set; }
        float SSDev { get; set; }
        float SsdIndicator { get; set; }
        int SSTimeSpan { get; set; }
        int AveragePeriod { get; set; }
        short ValueDataType { get; set; }
        string Description { get; set; }
        string CIMIODevice { get; set; }
        string CIMIOSource { get; set; }
        string CIMIOUnit { get; set; }
        string CIMIOFormat { get; set; }
        string DataSource { get; set; }
        bool UseDSForOnline { get; set; }
        double LowLimit { get; set; }
        double UpperLimit { get; set; }
        short LLimitClampFlag { get; set; }
        short ULimitClampFlag { get; set; }
    }
}
