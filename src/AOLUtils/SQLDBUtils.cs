using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class SQLDBUtils
    {
        public static string GetCliRS(SqlConnection cn, string sSQL, out DataTable rs)
        {
            throw new NotImplementedException();
        }
        public static string CreateSqlDBFromProjectNameExistingFiles(string sProjectName, string sDataFile, string sLogFile)
        {
            throw new NotImplementedException();
        }
        public static string ConnectToDBByProjectNameDataFilePathName(string sProjectName, string sDataFile, out SqlConnection cn)
        {
            throw new NotImplementedException();
        }
        public static string CloseDBConnection(ref SqlConnection cn, bool bFlag = false)
        {
            throw new NotImplementedException();
        }
        public static string GetGlobalTimeStampByCN(SqlConnection cn, string sKey, out double dOADate)
        {
            throw new NotImplementedException();
        }
        public static void DetachDBAfterConnectionClosureByProjectNameDataFilePathName(string sProjectName, string sDataFile)
        {
            throw new NotImplementedException();
        }
        public static string CreateRunInfoDB(string sProjectName, string sProjectTopDir)
        {
            throw new NotImplementedException();
        }
        public static string GetConnectionString(string sDataFile)
        {
            throw new NotImplementedException();
        }
        public static string ChangeAndConfirm(SqlConnection cn, string sSQL, string sSQLConfirm, int iExpected)
        {
            throw new NotImplementedException();
        }
        public static string ChangeAndConfirmCustom(string sDir, SqlConnection cn, string sSQL, string sSQLConfirm, int iExpected)
        {
            throw new NotImplementedException();
        }
        public static string ConfirmCount(SqlConnection cn, string sSQLConfirm, int iExpected)
        {
            throw new NotImplementedException();
        }
        public static string ExecuteNonQuery(SqlConnection cn, string sSQL)
        {
            throw new NotImplementedException();
        }
        public static string AddNewRsFromContentStringViaCN(SqlConnection cn, string sWorkDir, string sFieldTerminator, string sSchema, string sTN, string sContent, string sSQLDest, string sSQLSource)
        {
            throw new NotImplementedException();
        }
        public static string AddNewRsFromTextFileViaCN(SqlConnection cn, string sWorkDir, string sFieldTerminator, string sSchema, string sTxtFileName, string sSQLDest, string sSQLSource)
        {
            throw new NotImplementedException();
        }
        public static string GetSQLSchemaForProcessValuesInsert(string sTerminator, out string sSchema)
        {
            throw new NotImplementedException();
        }
        public static string GetSQLSchemaForTagValsBulkInsertWithoutName(string sTerminator, out string sSchema)
        {
            throw new NotImplementedException();
        }
        public static string ExecuteExportTableInfo2TxtFile(SqlConnection cn, string sSQL, string sOutFile, string sTerminator, string sHeader)
        {
            throw new NotImplementedException();
        }
    }
}
