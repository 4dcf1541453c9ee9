using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class AOLLists
    {
        public static string I2S(AOLConstListEnum eList, short iValue)
        {
            throw new NotImplementedException();
        }
    }
}
