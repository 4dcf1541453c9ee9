using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class ArrayUtils
    {
        public static string AddTagNameToDicDSNameUTagNameList(string sDSNameU, string sTagName, TagDataType eType, Dictionary<string, Dictionary<string, TagPDIO>> dic)
        {
            throw new NotImplementedException();
        }
    }
}
