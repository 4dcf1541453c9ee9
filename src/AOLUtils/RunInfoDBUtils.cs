using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class RunInfoDBUtils
    {
        public static SqlConnection m_cnRunInfoDBSQL;
    }
}
