using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class FormulaUtils
    {
        public static string CheckAOLExcel()
        {
            throw new NotImplementedException();
        }
        public static void UnloadExcel()
        {
            throw new NotImplementedException();
        }
    }
}
