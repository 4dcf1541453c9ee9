using System;

namespace AOLUtils
{
    // One historian sample. EnsureEnoughTrendData reads the first three properties by reflection,
    // in this order: time stamp, value, quality text code.
    public class HistorianValueQuality
    {
        public DateTime TimeStamp { get; set; }
        public float Value { get; set; }
        public string Quality { get; set; }
    }
}
