using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public class AOLSignal
    {
        public string Name;
        public int TID;
        public AOLSignal(string sName)
        {
            Name = sName;
        }
        public int MID;
        public string SrcFlag;
        public short DcsFlag;
    }
}
