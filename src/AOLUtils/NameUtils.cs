using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class NameUtils
    {
        public static string RemoveVarPrefix(ref string sName, ref string sUserID)
        {
            throw new NotImplementedException();
        }
    }
}
