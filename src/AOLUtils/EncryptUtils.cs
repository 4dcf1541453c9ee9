using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class EncryptUtils
    {
        public static void FormulaProtectionInit()
        {
            // Formula text is kept plain: there is nothing to set up.
        }
    }
}
