/*
 * Holds one tag's entry in the current value table (CVTB). CVTable.LoadTags copies its
 * configuration fields in from the Tags table. The CVTable value routines read and write its
 * runtime state: value, text value, average, qualities and steady-state results. On a reload
 * LoadTags refreshes the configuration fields of an existing entry and leaves that runtime state
 * as it is.
 */
using System;

namespace AOLUtils
{
    // A tag's entry in the current value table. It starts without a value: quality 6
    // (InitialValue) until a value is read or set.
    public partial class TagCVTB
    {
        public int TID;
        public string Name = "";
        public string Description = "";
        public string DataSource = "";
        /// <summary>
        /// Numeric value. For a tag whose ValueDataType is TagDataType.String, the CVTable routines
        /// read and write CharVal instead and leave this field alone.
        /// </summary>
        public float Value;
        public string CharVal = "";
        public short ValQual = (short)DataQuality.InitialValue;
        /// <summary>
        /// Text form of the steady-state quality, kept beside the numeric qualities. GetAllRTInfo
        /// reports it exactly as stored.
        /// </summary>
        public string SSDQual = QualUtils.QualInt2C((short)DataQuality.InitialValue);
        public short TagType;
        public short ValueDataType;
        public float Average;
        public short AvgQual = (short)DataQuality.InitialValue;
        public float SSDev;
        public float SsdIndicator;
        public int SSTimeSpan;
        public short AveragePeriod;
        public short SSMethod;
        public short SSType;
        public double SSTrendTol;
        public double SSTolDouble;
        public double MinTol;
        public double Trend;
        public double HeavyFilter;
        public double LightFilter;
        public double UpperLimit;
        public double LowerLimit;
        public short UpperLimitClampFlag;
        public short LowerLimitClampFlag;
        public short BadFlagFrozenVal;
        public bool TreatedAsDCSTag;
        public bool ShouldHaveAverage;
        public bool ReadyToBackup;
        public bool UseDSForOnline;
        public bool TrendOn;
        public bool Excluded;
        public int SectionID;
        /// <summary>
        /// Any quality other than InitialValue counts as set, bad ones included, so a tag restored
        /// with a bad quality is treated as having a value.
        /// </summary>
        public bool IsValueSet
        {
            get
            {
                return ValQual != (short)DataQuality.InitialValue;
            }
        }
        /// <summary>
        /// Output TIDs stored as text to match the string TID keys. LoadTags writes 0 as "0" and
        /// checks only values above 0 against the tag table.
        /// </summary>
        public string SSOutTID = "0";
        public string AvgOutTID = "0";
        public short NSSDBadTrendVals;
        public short NAvgBadTrendVals;
        public int m_TrendValueCount;
        public int m_AdditionalPointsNeeded;
        public DateTime m_StartTime;
        public DateTime m_EndTime;
    }
}
