using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLServiceDLL
{
    public class TheAOLDCOM
    {
        public CultureInfo ServerUICulture { get; set; }
        public string SetSSDObj(string sProjectName, ref object oSSDObj)
        {
            throw new NotImplementedException();
        }
        public string CreateACopyOfCfgDB(string sProjectName)
        {
            throw new NotImplementedException();
        }
    }
}
