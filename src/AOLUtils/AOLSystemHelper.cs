using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class AOLSystemHelper
    {
        public static NameValueCollection m_nvcSigNameWithStatID;
        public static string InitializeAOLSignalInDB()
        {
            throw new NotImplementedException();
        }
        public static void InitializeCfgTimeStamp()
        {
            throw new NotImplementedException();
        }
        public static void InitializeSchema()
        {
            throw new NotImplementedException();
        }
        public static void ResetCfgClientTimeStamp(double dTime)
        {
            throw new NotImplementedException();
        }
    }
}
