using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class PDUtils
    {
        public static string GetProcessDataHelper(string sDataSource, out ProcessDataHelperBase pdHelper)
        {
            throw new NotImplementedException();
        }
        public static string WriteCurrentValue(string sDataSource, string sTagName, TagDataType eType, float fValue, string sCharVal)
        {
            throw new NotImplementedException();
        }
    }
}
