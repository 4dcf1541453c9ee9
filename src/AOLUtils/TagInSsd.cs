/*
 * Holds one row of the Tags table as CVTable.LoadTags reads it. LoadTags copies most of its
 * members into the tag's TagCVTB and keeps the object in m_dicTIDTagInSsd, keyed by the TID as
 * text.
 */
namespace AOLUtils
{
    // A tag's SSD configuration as loaded from the runtime configuration DB.
    public class TagInSsd
    {
        public int TID;
        public string Name = "";
        public string Description = "";
        public short AveragePeriod;
        public int SSTimeSpan;
        public bool TrendOn;
        public string CIMIODevice = "";
        public string CIMIOSource = "";
        public string CIMIOUnit = "";
        public string CIMIOFormat = "";
        public string DataSource = "";
        public bool UseDSForOnline;
        public short TestValueStatus;
        public double TestValue;
        public string TestValueChar = "";
        /// <summary>
        /// LoadTags fails the whole load when this, or AvgOutTID, is above 0 and matches no TID in
        /// the table.
        /// </summary>
        public int SSOutTID;
        public int AvgOutTID;
        public short DCSReadIgnore;
        public bool ReadyToBackup;
        public short ValueDataType;
        /// <summary>
        /// LoadTags copies this to TagCVTB.LowerLimit and LLimitClampFlag to LowerLimitClampFlag;
        /// the two classes use different names for these.
        /// </summary>
        public double LowLimit;
        public double UpperLimit;
        public short LLimitClampFlag;
        public short ULimitClampFlag;
    }
}
