using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class FileFolderUtils
    {
        public static bool GetFileContentWithEncoding(string sPath, Encoding enc, out string sContent)
        {
            throw new NotImplementedException();
        }
        public static bool GetFileContent(string sPath, out string sContent)
        {
            throw new NotImplementedException();
        }
        public static string PutFileContent(string sPath, string sContent)
        {
            throw new NotImplementedException();
        }
        public static string PutFileContentWithEncoding(string sPath, Encoding enc, string sContent)
        {
            throw new NotImplementedException();
        }
        public static string DeleteSQLDBFiles(string sPath)
        {
            throw new NotImplementedException();
        }
        public static string FileTo2Arrays(string sContent, bool bFlag, out int iCount, out string[] arrTIDs, out string[] arrValues)
        {
            throw new NotImplementedException();
        }
        public static string ListToFile(List<string> lst, string sPath)
        {
            throw new NotImplementedException();
        }
    }
}
