using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public class ModelRT
    {
        public string Name;
        public int MID;
        public Dictionary<string, AOLSignal> m_dicSigNameUAOLSingal;
        public bool RunModelInRTOMode;
        public APlusRunType APRunType;
        public bool IsAPlusModel { get; set; }
        public float InitTimeOut;
    }
}
