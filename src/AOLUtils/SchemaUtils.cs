using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class SchemaUtils
    {
        public static string GetProcValsSchema()
        {
            throw new NotImplementedException();
        }
        public static string GetProcValFieldsEx()
        {
            throw new NotImplementedException();
        }
    }
}
