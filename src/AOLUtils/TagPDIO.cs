using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    // One tag's value read from or written to a process-data source.
    public class TagPDIO
    {
        public short ValQual = (short)DataQuality.InitialValue;
        public float Value;
        public string CharVal = "";
        public bool WriteOut;
    }
}
