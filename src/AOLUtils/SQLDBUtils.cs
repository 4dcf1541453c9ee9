/*
 * Wraps SQL Server access over SqlClient for .mdf files attached through a local SQLEXPRESS
 * connection string. Most routines catch their own exceptions and return a message string that is
 * empty on success, with the failing routine's name appended by AddRoutine, so callers chain steps
 * by checking for "". ConnectToDBByProjectNameDataFilePathName opens connections per data file and
 * CloseDBConnection releases them. CreateRunInfoDB builds the run-info database from SchemaUtils
 * and keeps its connection in RunInfoDBUtils. Text import parses a bcp-style format and inserts
 * row by row with parameters, and export writes the matching header-plus-rows layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace AOLUtils
{
    public static class SQLDBUtils
    {
        /// <summary>
        /// Runs sSQL on an already open connection and loads every returned row into a new
        /// DataTable. rs stays null when the command fails before loading.
        /// </summary>
        public static string GetCliRS(SqlConnection cn, string sSQL, out DataTable rs)
        {
            string sMsg = "";
            rs = null;
            try
            {
                using (SqlCommand cmd = new SqlCommand(sSQL, cn))
                using (IDataReader xReader = cmd.ExecuteReader())
                {
                    rs = new DataTable();
                    rs.Load(xReader);
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        // Attaching is opening here: a connection checks the data file and makes a missing log file.
        public static string CreateSqlDBFromProjectNameExistingFiles(string sProjectName, string sDataFile, string sLogFile)
        {
            SqlConnection cn;
            string sMsg = ConnectToDBByProjectNameDataFilePathName(sProjectName, sDataFile, out cn);
            // The open itself is the check. Closing it at once releases the files, and an error
            // from the open is still returned.
            CloseDBConnection(ref cn);
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// On success cn is open and the caller owns it until it passes cn to CloseDBConnection; on
        /// failure cn comes back null.
        /// </summary>
        public static string ConnectToDBByProjectNameDataFilePathName(string sProjectName, string sDataFile, out SqlConnection cn)
        {
            string sMsg = "";
            cn = null;
            try
            {
                cn = new SqlConnection(GetConnectionString(sDataFile));
                cn.Open();
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
                // Closing here also sets cn to null, so a failed open never hands back a half-made
                // connection.
                CloseDBConnection(ref cn);
            }
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Closes cn if there is one and always sets the caller's variable to null, even when Close
        /// throws, so repeat calls or a null cn just return "".
        /// </summary>
        public static string CloseDBConnection(ref SqlConnection cn, bool bFlag = false)
        {
            string sMsg = "";
            try
            {
                if (cn != null)
                {
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            cn = null;
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        // A name without a row has never been stamped: 0 (older than any file time) comes back.
        public static string GetGlobalTimeStampByCN(SqlConnection cn, string sKey, out double dOADate)
        {
            string sMsg = "";
            dOADate = 0;
            try
            {
                using (SqlCommand cmd = new SqlCommand("SELECT OADate FROM GlobalTimeStamps WHERE Name = @Name", cn))
                {
                    cmd.Parameters.AddWithValue("@Name", sKey);
                    object oValue = cmd.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches and DBNull when OADate is NULL;
                    // both leave dOADate at 0.
                    if (oValue != null && oValue != DBNull.Value)
                    {
                        // Invariant culture keeps a text-typed OADate from being read with the
                        // thread's decimal separator.
                        dOADate = Convert.ToDouble(oValue, CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        // Nothing stays attached: a connection holds its file only while it is open.
        public static void DetachDBAfterConnectionClosureByProjectNameDataFilePathName(string sProjectName, string sDataFile)
        {
        }

        // Creates RunInfo.mdf (and its log file) with the run-info tables when missing, and opens the
        // shared connection RunInfoDBUtils.m_cnRunInfoDBSQL to it when that is not open.
        public static string CreateRunInfoDB(string sProjectName, string sProjectTopDir)
        {
            string sMsg = "";
            SqlConnection cn = null;
            // The run-info database always lives directly in the project top folder under this
            // fixed name.
            string sDataFile = Path.Combine(sProjectTopDir, "RunInfo.mdf");
            try
            {
                // Locking on the RunInfoDBUtils type serializes callers, so two threads cannot
                // both create the file or both replace the shared connection.
                lock (typeof(RunInfoDBUtils))
                {
                    if (!File.Exists(sDataFile))
                    {
                        // An empty data file is an empty database.
                        File.WriteAllBytes(sDataFile, new byte[0]);
                        sMsg = ConnectToDBByProjectNameDataFilePathName(sProjectName, sDataFile, out cn);
                        // Tables are created in dictionary order, and the loop stops at the first
                        // failure, a failed open included, keeping its message.
                        foreach (KeyValuePair<string, string> kv in SchemaUtils.m_dicRunInfoTableSchema)
                        {
                            if (sMsg != "")
                            {
                                break;
                            }
                            sMsg = ExecuteNonQuery(cn, "CREATE TABLE " + kv.Key + " (" + kv.Value + ")");
                        }
                        CloseDBConnection(ref cn);
                        if (sMsg != "")
                        {
                            // On any failure the new file is deleted, so the next call starts over
                            // instead of finding a database without its tables.
                            File.Delete(sDataFile);
                            // Skips the shared-connection step; cn is already null here.
                            goto MyEnd;
                        }
                    }
                    // A shared connection that is closed, or whose connection string differs from
                    // the one built for sDataFile, is dropped and reopened below.
                    if (RunInfoDBUtils.m_cnRunInfoDBSQL != null && (RunInfoDBUtils.m_cnRunInfoDBSQL.State != ConnectionState.Open ||
                        RunInfoDBUtils.m_cnRunInfoDBSQL.ConnectionString != GetConnectionString(sDataFile)))
                    {
                        CloseDBConnection(ref RunInfoDBUtils.m_cnRunInfoDBSQL);
                    }
                    if (RunInfoDBUtils.m_cnRunInfoDBSQL == null)
                    {
                        // The out argument writes straight into the shared field, which stays null
                        // if the open fails.
                        sMsg = ConnectToDBByProjectNameDataFilePathName(sProjectName, sDataFile, out RunInfoDBUtils.m_cnRunInfoDBSQL);
                    }
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        // Closes the local creation connection if an exception skipped the earlier close.
        MyEnd:
            CloseDBConnection(ref cn);
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Builds the text that attaches sDataFile to the local SQLEXPRESS instance with Windows
        /// authentication. CreateRunInfoDB compares this text with the shared connection's
        /// ConnectionString, so both must come from here.
        /// </summary>
        public static string GetConnectionString(string sDataFile)
        {
            DbConnectionStringBuilder xBuilder = new DbConnectionStringBuilder();
            xBuilder["Data Source"] = @".\SQLEXPRESS";
            xBuilder["AttachDbFilename"] = sDataFile;
            xBuilder["Integrated Security"] = "True";
            return xBuilder.ConnectionString;
        }

        /// <summary>
        /// Runs sSQL unless it is empty, then uses ConfirmCount to check that sSQLConfirm yields
        /// iExpected. The count is skipped when the change fails, and an empty sSQL makes this a
        /// pure count check.
        /// </summary>
        public static string ChangeAndConfirm(SqlConnection cn, string sSQL, string sSQLConfirm, int iExpected)
        {
            string sMsg = "";
            if (!string.IsNullOrEmpty(sSQL))
            {
                sMsg = ExecuteNonQuery(cn, sSQL);
            }
            if (sMsg == "")
            {
                sMsg = ConfirmCount(cn, sSQLConfirm, iExpected);
            }
            return sMsg;
        }

        public static string ChangeAndConfirmCustom(string sDir, SqlConnection cn, string sSQL, string sSQLConfirm, int iExpected)
        {
            return ChangeAndConfirm(cn, sSQL, sSQLConfirm, iExpected);
        }

        /// <summary>
        /// Compares the first column of the first result row, normally a COUNT, with iExpected. For
        /// example, expecting 3 and finding 2 gives "3 record(s) expected, 2 found: " followed by
        /// the query.
        /// </summary>
        public static string ConfirmCount(SqlConnection cn, string sSQLConfirm, int iExpected)
        {
            string sMsg = "";
            try
            {
                using (SqlCommand cmd = new SqlCommand(sSQLConfirm, cn))
                {
                    // Convert.ToInt32 turns a null (no rows) into 0, but DBNull throws and is
                    // reported as an error.
                    int iCount = Convert.ToInt32(cmd.ExecuteScalar());
                    if (iCount != iExpected)
                    {
                        sMsg = string.Format("{0} record(s) expected, {1} found: {2}", iExpected, iCount, sSQLConfirm);
                    }
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Runs a statement and drops the affected-row count, so use ChangeAndConfirm when a count
        /// must be checked.
        /// </summary>
        public static string ExecuteNonQuery(SqlConnection cn, string sSQL)
        {
            string sMsg = "";
            try
            {
                using (SqlCommand cmd = new SqlCommand(sSQL, cn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        // Writes the content to sTxtFileName in the work folder, then bulk-inserts that file.
        public static string AddNewRsFromContentStringViaCN(SqlConnection cn, string sWorkDir, string sFieldTerminator, string sSchema, string sTxtFileName, string sContent, string sSQLDest, string sSQLSource)
        {
            string sMsg = "";
            try
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(sWorkDir);
                // An existing file of that name is overwritten.
                File.WriteAllText(Path.Combine(sWorkDir, sTxtFileName), sContent);
                sMsg = AddNewRsFromTextFileViaCN(cn, sWorkDir, sFieldTerminator, sSchema, sTxtFileName, sSQLDest, sSQLSource);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
                // Only this path adds the routine name here, because messages from
                // AddNewRsFromTextFileViaCN already carry their own.
                sMsg = AddRoutine(sMsg, MethodBase.GetCurrentMethod());
            }
            return sMsg;
        }

        // Bulk insert of a text file: a header line, then one row per line. The format text (sSchema,
        // a bcp format file) names the file's fields and their terminators and governs; without one
        // the fields are those of sSQLSource split by sFieldTerminator. sSQLDest is "Table (columns)",
        // sSQLSource "SELECT fields" in the same order. An empty field is NULL.
        public static string AddNewRsFromTextFileViaCN(SqlConnection cn, string sWorkDir, string sFieldTerminator, string sSchema, string sTxtFileName, string sSQLDest, string sSQLSource)
        {
            string sMsg = "";
            try
            {
                // Captures the table name before the parenthesis and the column list inside it.
                // For example, "ProcVals (ID, [Value])" gives ProcVals and "ID, [Value]".
                Match xDest = Regex.Match(sSQLDest, @"^\s*(\S+)\s*\((.*)\)\s*$");
                // When there is no match the group is empty and SplitNames yields one empty name;
                // the Success check below rejects that case.
                string[] arrDestCols = SplitNames(xDest.Groups[2].Value);
                string[] arrSourceFlds = SplitNames(Regex.Replace(sSQLSource, @"^\s*SELECT\s+", "", RegexOptions.IgnoreCase));
                // Without a format text, the file's fields are taken to be the source fields in
                // the same order.
                string[] arrFileFlds = arrSourceFlds;
                // Terminators may arrive escaped as \t, \r or \n and are turned into real
                // characters before splitting.
                string sFldTerm = Unescape(sFieldTerminator);
                string sRowTerm = "\r\n";
                if (!string.IsNullOrEmpty(sSchema))
                {
                    List<string> lstFlds = new List<string>();
                    // Each match is one field line of the format: order, type, two lengths, quoted
                    // terminator, column number and field name. Group 1 is the terminator and
                    // group 2 the name.
                    foreach (Match xFld in Regex.Matches(sSchema, "^[ \\t]*\\d+[ \\t]+\\S+[ \\t]+\\d+[ \\t]+\\d+[ \\t]+\"([^\"]*)\"[ \\t]+\\d+[ \\t]+(\\S+)", RegexOptions.Multiline))
                    {
                        // The first field's terminator becomes the field separator, and sRowTerm
                        // ends as the last field's terminator. For example, a format from
                        // GetBcpFormat with "\t" splits fields on tab and rows on \r\n.
                        sFldTerm = lstFlds.Count == 0 ? Unescape(xFld.Groups[1].Value) : sFldTerm;
                        sRowTerm = Unescape(xFld.Groups[1].Value);
                        lstFlds.Add(xFld.Groups[2].Value);
                    }
                    arrFileFlds = lstFlds.ToArray();
                }
                // This check runs before the file is read, so a bad destination inserts nothing.
                if (!xDest.Success || arrDestCols.Length != arrSourceFlds.Length)
                {
                    sMsg = "Invalid bulk insert: " + sSQLDest + " <- " + sSQLSource;
                    goto MyEnd;
                }

                // Entry 0 is the header and the loop starts at 1. A trailing row terminator leaves
                // an empty last entry, which is skipped below.
                string[] arrRows = File.ReadAllText(Path.Combine(sWorkDir, sTxtFileName)).Split(new string[] { sRowTerm }, StringSplitOptions.None);
                string[] arrParams = new string[arrDestCols.Length];
                for (int i = 0; i < arrParams.Length; i++)
                {
                    arrParams[i] = "@p" + i;
                }
                // Column names are bracketed, and one parameter per destination column (@p0, @p1,
                // ...) keeps the values out of the SQL text.
                string sInsert = "INSERT INTO " + xDest.Groups[1].Value + " ([" + string.Join("], [", arrDestCols) + "]) VALUES (" + string.Join(", ", arrParams) + ")";
                // Each row is its own INSERT with no transaction, so rows inserted before an error
                // stay in the table.
                for (int i = 1; i < arrRows.Length; i++)
                {
                    if (arrRows[i] == "")
                    {
                        continue;
                    }
                    string[] arrFlds = arrRows[i].Split(new string[] { sFldTerm }, StringSplitOptions.None);
                    // A row must have exactly as many fields as the format. For example, 9 fields
                    // against 10 stops the import and reports the 1-based file line number i + 1.
                    if (arrFlds.Length != arrFileFlds.Length)
                    {
                        sMsg = string.Format("Line {0} of {1} has {2} field(s), {3} expected.", i + 1, sTxtFileName, arrFlds.Length, arrFileFlds.Length);
                        goto MyEnd;
                    }
                    using (SqlCommand cmd = new SqlCommand(sInsert, cn))
                    {
                        for (int j = 0; j < arrSourceFlds.Length; j++)
                        {
                            // Source field j is found in the file by name, ignoring case, so the
                            // file may order its fields differently; parameter @pj fills
                            // destination column j.
                            int iFld = Array.FindIndex(arrFileFlds, s => string.Equals(s, arrSourceFlds[j], StringComparison.OrdinalIgnoreCase));
                            if (iFld < 0)
                            {
                                sMsg = "Field " + arrSourceFlds[j] + " is not in the format of " + sTxtFileName + ".";
                                goto MyEnd;
                            }
                            // Values are sent as strings and converted by the server to the column
                            // types.
                            cmd.Parameters.AddWithValue("@p" + j, arrFlds[iFld] == "" ? (object)DBNull.Value : arrFlds[iFld]);
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        MyEnd:
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Builds a format for the process-values field list from SchemaUtils, with its brackets
        /// stripped, and always returns "".
        /// </summary>
        public static string GetSQLSchemaForProcessValuesInsert(string sTerminator, out string sSchema)
        {
            sSchema = GetBcpFormat(SplitNames(SchemaUtils.GetProcValFieldsEx()), sTerminator);
            return "";
        }

        /// <summary>
        /// Builds a format for a four-field tag-value file with TID, Value, CharVal and Quality in
        /// that order, and always returns "".
        /// </summary>
        public static string GetSQLSchemaForTagValsBulkInsertWithoutName(string sTerminator, out string sSchema)
        {
            sSchema = GetBcpFormat(new string[] { "TID", "Value", "CharVal", "Quality" }, sTerminator);
            return "";
        }

        // Writes the header line, then one line per row with its fields separated by sTerminator.
        public static string ExecuteExportTableInfo2TxtFile(SqlConnection cn, string sSQL, string sOutFile, string sTerminator, string sHeader)
        {
            string sMsg = "";
            DataTable rs = null;
            try
            {
                sMsg = GetCliRS(cn, sSQL, out rs);
                if (sMsg != "")
                {
                    goto MyEnd;
                }
                string sFldTerm = Unescape(sTerminator);
                // The header is written unchanged, and no row terminator follows the last row.
                StringBuilder sbContent = new StringBuilder(sHeader);
                foreach (DataRow xRow in rs.Rows)
                {
                    sbContent.Append("\r\n");
                    // Booleans are written as 1 and 0 and other values with the invariant culture,
                    // so numbers use a dot. DBNull becomes an empty field, which the import turns
                    // back into NULL.
                    sbContent.Append(string.Join(sFldTerm, Array.ConvertAll(xRow.ItemArray,
                        o => o is bool ? ((bool)o ? "1" : "0") : Convert.ToString(o, CultureInfo.InvariantCulture))));
                }
                File.WriteAllText(sOutFile, sbContent.ToString());
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        MyEnd:
            if (rs != null)
            {
                // The table is disposed on every exit, including the early jump after a query
                // error.
                rs.Dispose();
            }
            return AddRoutine(sMsg, MethodBase.GetCurrentMethod());
        }

        // A bcp format file: every field is character data ended by sTerminator, the last by a new line.
        private static string GetBcpFormat(string[] arrFlds, string sTerminator)
        {
            StringBuilder sbFormat = new StringBuilder("9.0\r\n" + arrFlds.Length + "\r\n");
            // Real control characters are written back as escape sequences, because the terminator
            // sits inside quotes in the format text.
            string sTerm = Unescape(sTerminator).Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
            for (int i = 0; i < arrFlds.Length; i++)
            {
                // Each line holds the field number, SQLCHAR 0 4000, the quoted terminator, the
                // field number again, the name and an empty quoted string. For {"TID","Value"}
                // with "\t", TID ends in "\t" and Value in "\r\n".
                sbFormat.AppendFormat("{0}\tSQLCHAR\t0\t4000\t\"{1}\"\t{0}\t{2}\t\"\"\r\n", i + 1, i == arrFlds.Length - 1 ? "\\r\\n" : sTerm, arrFlds[i]);
            }
            return sbFormat.ToString();
        }

        /// <summary>
        /// Splits a comma-separated list and trims spaces and square brackets from each name. For
        /// example, "ID, [Value]" gives ID and Value.
        /// </summary>
        private static string[] SplitNames(string sNames)
        {
            string[] arrNames = sNames.Split(',');
            for (int i = 0; i < arrNames.Length; i++)
            {
                arrNames[i] = arrNames[i].Trim().Trim('[', ']');
            }
            return arrNames;
        }

        /// <summary>
        /// Turns the two-character sequences \t, \r and \n into tab, CR and LF, and null into "".
        /// Other backslash sequences are left as they are.
        /// </summary>
        private static string Unescape(string sText)
        {
            return (sText ?? "").Replace("\\t", "\t").Replace("\\r", "\r").Replace("\\n", "\n");
        }

        /// <summary>
        /// Appends the class and method name to a non-empty message, while an empty message stays
        /// "". An error that passes up through several routines gains one line per routine, for
        /// example ExecuteNonQuery and then CreateRunInfoDB.
        /// </summary>
        private static string AddRoutine(string sMsg, MethodBase xMethod)
        {
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + xMethod.ReflectedType.Name + "." + xMethod.Name;
            }
            return sMsg;
        }
    }
}
