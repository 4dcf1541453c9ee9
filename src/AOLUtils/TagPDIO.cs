namespace AOLUtils
{
    // One tag's value read from or written to a process-data source.
    public class TagPDIO
    {
        public string TagName;
        public TagDataType DataType;
        public short ValQual = (short)DataQuality.InitialValue;
        public float Value;
        public string CharVal = "";
        public bool WriteOut;
    }
}
