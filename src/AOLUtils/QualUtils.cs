using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class QualUtils
    {
        public enum ValQualValidEnum
        {
            Valid = 0
        }
        public static short GoodQual(short iQual)
        {
            throw new NotImplementedException();
        }
        public static string QualInt2C(short iQual)
        {
            throw new NotImplementedException();
        }
        public static short QualC2Int(string sQual)
        {
            throw new NotImplementedException();
        }
        public static string GetQualStr(short iQual)
        {
            throw new NotImplementedException();
        }
    }
}
