using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class FileNames
    {
        public static string ConfigDataFileName;
        public static string SSDRTConfigDataFileName;
        public static string SSDRTConfigLogFileName;
        public static string TempConfigDataFileName;
        public static string TempConfigLogFileName;
        public static string EngRTConfigDataFileName;
        public static string EngRTConfigLogFileName;
        public static string GetProcessDebugFileName()
        {
            throw new NotImplementedException();
        }
    }
}
