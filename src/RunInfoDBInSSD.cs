/*
 * Manages the ProcessValues, TagVals and CliSettings tables of a SQL Server run-info database. It
 * can dump ProcessValues to a tab-separated text file, reload it from a text file or clear it,
 * copy in-memory tag values into TagVals, and read or write a per-computer interactive flag. Every
 * public method catches exceptions from its body and returns an empty string on success, or an
 * error message with the routine name appended. Most methods lock on the class type so database
 * and file work is serialized, and because monitor locks are reentrant the nested path
 * ProcessValues → GetProcValsForDisplay → DumpProcVals does not deadlock. Paths come from shared
 * static application state, and each client gets a work folder under the top work dir that
 * GetClientWorkDir validates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AOLLocalization.Properties;
using AOLUtils;

namespace WelveNex
{
    /// <summary>
    /// Static helpers only; the type object itself is the lock target shared by the locking
    /// methods, so any other code that locks typeof(RunInfoDBInSSD) joins the same serialization.
    /// </summary>
    public class RunInfoDBInSSD
    {
        /// <summary>
        /// Combines the top work dir with a client folder name and rejects any result that resolves
        /// outside the top dir. sDir is set before the check, so it holds the combined path even
        /// when an error is returned. Example: top C:\Work with client A gives C:\Work\A, accepted;
        /// client ..\Other resolves to C:\Other, rejected; an empty client name yields the top dir
        /// itself, accepted by the equality test. A rooted client name replaces the top dir in
        /// Path.Combine, so it is rejected unless it lies under the top dir.
        /// </summary>
        internal static string GetClientWorkDir(string sTopDir, string sClientFolderName, out string sDir)
        {
            sDir = Path.Combine(sTopDir, sClientFolderName);
            char[] cSeps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Empty inputs map to the current directory because GetFullPath throws on an empty
            // string; trailing separators are trimmed so C:\Work\ and C:\Work compare equal.
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(sTopDir) ? "." : sTopDir).TrimEnd(cSeps);
            string sFull = Path.GetFullPath(string.IsNullOrEmpty(sDir) ? "." : sDir).TrimEnd(cSeps);
            // Requiring the base followed by a separator stops a sibling such as C:\WorkX from
            // passing as inside C:\Work. The comparison ignores case.
            if (!sFull.Equals(sBase, StringComparison.OrdinalIgnoreCase) &&
                !sFull.StartsWith(sBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return $"Invalid client folder name: {sClientFolderName}";
            }
            return string.Empty;
        }
        /// <summary>
        /// Bulk-adds delimited text supplied as a string into ProcessValues through the shared
        /// run-info connection RunInfoDBUtils.m_cnRunInfoDBSQL. sFlds is used verbatim for both the
        /// destination column list and the SELECT over the source, so the two sides line up column
        /// for column. ProcessValues.txt is the file name handed to the helper along with the work
        /// dir and schema text.
        /// </summary>
        public static string AddDataToRunInfoDBFromFile(string sWorkDir, string sFieldTerminator, string sSchemaIni, string sFileContent, string sFlds)
        {
            string sRet = string.Empty;

            try
            {
                string sTN = "ProcessValues.txt";
                string sSQLDest = $"ProcessValues ({sFlds})";
                string sSQLSource = $"SELECT {sFlds}";

                sRet = SQLDBUtils.AddNewRsFromContentStringViaCN(RunInfoDBUtils.m_cnRunInfoDBSQL, sWorkDir, sFieldTerminator, sSchemaIni, sTN, sFileContent, sSQLDest, sSQLSource);
            }
            catch (Exception ex)
            {
                // Exceptions become the returned message; callers only test whether the string is
                // non-empty.
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }

            if (sRet.Length > 0)
            {
                // The routine name is appended only to failures, so callers can trace which method
                // produced a message while success stays an empty string.
                sRet += $"\r\nRoutine= {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
            }
            return sRet;
        }

        /// <summary>
        /// Creates the run-info database for the project name and top dir taken from shared
        /// application state, under the class lock.
        /// </summary>
        public static string CreRunInfoDB(string Path)
        {
            lock (typeof(RunInfoDBInSSD))
            {
                string sRet = string.Empty;

                try
                {
                    sRet = SQLDBUtils.CreateRunInfoDB(AppContentBase.ProjectName, AppContentBase.ProjectTopDir);
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

                if (sRet.Length > 0)
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        /// <summary>
        /// Empties the ProcessValues table. It stops early if the database file is missing or its
        /// path fails CheckDataFileFullName. Otherwise it deletes every row and passes 0 as the
        /// expected result of the confirming COUNT(*) query.
        /// </summary>
        public static string DelProcVals()
        {
            string sRet = string.Empty;
            SqlConnection cn = null;

            string sTxtFileNameWithoutExt = string.Empty;
            string sSQL = string.Empty;
            string sSQLConfirm = string.Empty;

            lock (typeof(RunInfoDBInSSD))
            {
                try
                {
                    sTxtFileNameWithoutExt = "ProcessValues";

                    if (!File.Exists(AppContentBase.RunInfoDBPathName))
                    {
                        sRet = string.Format(Resources.FileDoesNotExistOnServerMachine, AppContentBase.RunInfoDBPathName);
                        goto MyEnd;
                    }

                    sRet = ProjectUtils.CheckDataFileFullName(AppContentBase.RunInfoDBPathName);
                    if (sRet != "")
                    {
                        goto MyEnd;
                    }

                    cn = new SqlConnection(SQLDBUtils.GetConnectionString(AppContentBase.RunInfoDBPathName));
                    cn.Open();

                    sSQL = $"DELETE FROM {sTxtFileNameWithoutExt}";
                    sSQLConfirm = $"SELECT COUNT(*) As MyCount FROM {sTxtFileNameWithoutExt}";
                    sRet = SQLDBUtils.ChangeAndConfirm(cn, sSQL, sSQLConfirm, 0);
                    if (sRet.Length > 0)
                        goto MyEnd;
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            // Reached by goto on each early failure and by falling through after success or a
            // caught exception, so the connection is closed on every path.
            MyEnd:
                SQLDBUtils.CloseDBConnection(ref cn);
                if (sRet.Length > 0)
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        /// <summary>
        /// Replaces the ProcessValues table with ProcessValues.txt from the project top dir. The
        /// file is first copied, overwriting, into the client's work folder. The table is then
        /// cleared, and the rows are bulk-added from that copy through the shared run-info
        /// connection. A missing source file returns an error before the database is touched.
        /// </summary>
        public static string LoadProcValsFromFile(string CliPCName)
        {
            string sRet = string.Empty;

            string sProjectTopDir = string.Empty;
            string sTxtFileName = string.Empty;
            string sTxtFileNameWithoutExt = string.Empty;
            string sDestFileName = string.Empty;
            string sSrcFileName = string.Empty;
            string sSQLConfirm = string.Empty;
            string sSchemaIni = string.Empty;

            string sFldsEx = string.Empty;

            SqlConnection cn = null;
            string sWork = string.Empty;
            string sSQL = string.Empty;

            lock (typeof(RunInfoDBInSSD))
            {
                try
                {
                    // Rejects client names that would resolve outside the top work dir before any
                    // file is written there.
                    sRet = GetClientWorkDir(DataSvrDLLAppContent.m_AOLSysWorkDirTop, CliPCName, out sWork);
                    if (sRet.Length > 0)
                    {
                        goto MyEnd;
                    }
                    sRet = AppUtils.CheckWorkDir(sWork);
                    if (sRet.Length > 0)
                    {
                        goto MyEnd;
                    }

                    sTxtFileNameWithoutExt = "ProcessValues";
                    sTxtFileName = sTxtFileNameWithoutExt + ".txt";

                    sDestFileName = Path.Combine(sWork, sTxtFileName);

                    sProjectTopDir = AppContentBase.ProjectTopDir;
                    // The source is the same project top dir file that DumpProcVals writes when
                    // bForDump is true, so a dump followed by a load uses one path.
                    sSrcFileName = Path.Combine(sProjectTopDir, sTxtFileName);
                    if (!File.Exists(sSrcFileName))
                    {
                        sRet = string.Format(Resources.FileDoesNotExistOnServerMachine, sSrcFileName);
                        goto MyEnd;
                    }
                    // The import below reads from this work-folder copy, not from the project
                    // file.
                    File.Copy(sSrcFileName, sDestFileName, true);

                    sTxtFileNameWithoutExt = "ProcessValues";

                    //create RunInfoDB first
                    SQLDBUtils.CreateRunInfoDB(AppContentBase.ProjectName, AppContentBase.ProjectTopDir);

                    sRet = ProjectUtils.CheckDataFileFullName(AppContentBase.RunInfoDBPathName);
                    if (sRet != "")
                    {
                        goto MyEnd;
                    }

                    cn = new SqlConnection(SQLDBUtils.GetConnectionString(AppContentBase.RunInfoDBPathName));
                    cn.Open();

                    sSQL = $"DELETE FROM {sTxtFileNameWithoutExt}";
                    sSQLConfirm = $"SELECT COUNT(*) As MyCount FROM {sTxtFileNameWithoutExt}";
                    sRet = SQLDBUtils.ChangeAndConfirm(cn, sSQL, sSQLConfirm, 0);
                    if (sRet.Length > 0)
                        goto MyEnd;
                    // The local connection is only needed for the delete; the bulk add below uses
                    // RunInfoDBUtils.m_cnRunInfoDBSQL.
                    SQLDBUtils.CloseDBConnection(ref cn);

                    sSchemaIni = SchemaUtils.GetProcValsSchema();
                    sFldsEx = SchemaUtils.GetProcValFieldsEx();
                    // Produces the schema text for the import; sFldsEx supplies the column list
                    // for both the destination and the SELECT.
                    sRet = SQLDBUtils.GetSQLSchemaForProcessValuesInsert(AOLConstants.StringTabForBCP, out sSchemaIni);
                    if (sRet.Length > 0)
                        goto MyEnd;

                    sRet = SQLDBUtils.AddNewRsFromTextFileViaCN(RunInfoDBUtils.m_cnRunInfoDBSQL, sWork, AOLConstants.StringSemicolon, sSchemaIni, sTxtFileName,
                                                                sTxtFileNameWithoutExt + " (" + sFldsEx + ")", "SELECT " + sFldsEx);

                    if (sRet.Length > 0)
                        goto MyEnd;
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            MyEnd:
                SQLDBUtils.CloseDBConnection(ref cn);
                if (sRet.Length > 0)
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        #region Functions should only be called within DataServer

        /// <summary>
        /// Runs sSQL against the run-info database and returns the rows in rs. Any table passed in
        /// is cleared and disposed first, so the caller's reference is replaced and is null if the
        /// method stops before the query. iErrCode stays -1 when the method stops at or before the
        /// file-existence check and becomes 0 once the file is found, which lets callers tell a
        /// missing database from other errors.
        /// </summary>
        public static string GetRsFromRunInfoDB(string sSQL, ref DataTable rs, out short iErrCode)
        {
            lock (typeof(RunInfoDBInSSD))
            {
                string sRet = "";
                SqlConnection cn = null;
                iErrCode = -1;

                try
                {

                    if (rs != null)
                    {
                        rs.Clear();
                        rs.Dispose();
                        rs = null;
                    }

                    if (!File.Exists(AppContentBase.RunInfoDBPathName))
                    {
                        sRet = string.Format(Resources.DoesNotExistOnServerMachine, "\"" + AppContentBase.RunInfoDBPathName + "\"");
                        goto MyEnd;
                    }
                    iErrCode = 0;

                    sRet = ProjectUtils.CheckDataFileFullName(AppContentBase.RunInfoDBPathName);
                    if (sRet != "")
                    {
                        goto MyEnd;
                    }

                    cn = new SqlConnection(SQLDBUtils.GetConnectionString(AppContentBase.RunInfoDBPathName));
                    cn.Open();

                    sRet = SQLDBUtils.GetCliRS(cn, sSQL, out rs);
                    if (sRet.Length > 0)
                        goto MyEnd;
                    SQLDBUtils.CloseDBConnection(ref cn);
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            MyEnd:
                SQLDBUtils.CloseDBConnection(ref cn);
                if (sRet.Length > 0)
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        /// <summary>
        /// Exports ProcessValues, ordered by ID, as a tab-separated file in the client's work
        /// folder, and writes a Schema.fmt describing the format beside it. With bForDump true the
        /// result is copied to ProcessValues.txt in the project top dir; with false it stays only
        /// in the client folder, which is how GetProcValsForDisplay uses it. bFileExist reports
        /// that the project file already existed when bOverride is false and bForDump is true; in
        /// that case the method returns an empty string without exporting.
        /// </summary>
        public static string DumpProcVals(string ClientFolderName, bool bOverride, bool bForDump, ref bool bFileExist)
        {
            lock (typeof(RunInfoDBInSSD))
            {
                string sRet = string.Empty;

                string sProjectWorkDirTop = string.Empty;
                string sProjectTopDir = string.Empty;
                string sTxtFileName = string.Empty;
                string sTxtFileNameWithoutExt = string.Empty;
                string sSrcFileName = string.Empty;
                string sDestFileName = string.Empty;
                string sSchema = string.Empty;
                string sSQL = string.Empty;
                string sFlds = string.Empty;
                string sFldsOrder = string.Empty;
                SqlConnection cnSQL = null;
                try
                {
                    sTxtFileNameWithoutExt = "ProcessValues";
                    sTxtFileName = $"{sTxtFileNameWithoutExt}.txt";

                    bFileExist = false;

                    sRet = AppUtils.CheckWorkDir(AppContentBase.AOLSysWorkDir);
                    if (sRet.Length > 0)
                    {
                        goto MyEnd;
                    }

                    // The client folder is validated before anything is deleted, so an invalid
                    // name stops the method before any file is removed.
                    sRet = GetClientWorkDir(DataSvrDLLAppContent.m_AOLSysWorkDirTop, ClientFolderName, out sProjectWorkDirTop);
                    if (sRet.Length > 0)
                    {
                        goto MyEnd;
                    }
                    sRet = AppUtils.CheckWorkDir(sProjectWorkDirTop);
                    if (sRet.Length > 0)
                    {
                        goto MyEnd;
                    }

                    sProjectTopDir = AppContentBase.ProjectTopDir;

                    // Target and source share a file name: the export lands in the client folder
                    // and, for a dump, is then copied to the project top dir.
                    sDestFileName = Path.Combine(sProjectTopDir, "ProcessValues.txt");

                    sSrcFileName = Path.Combine(sProjectWorkDirTop, "ProcessValues.txt");
                    // Any earlier export is deleted first, so the existence check after the export
                    // can only succeed on a file written by this run.
                    if (File.Exists(sSrcFileName))
                    {
                        File.Delete(sSrcFileName);
                    }

                    // Both operands are bool, so & gives the same result as && here. Only
                    // bOverride false with bForDump true stops on an existing target. That case
                    // returns success with bFileExist true, so callers must check the flag and not
                    // just the string.
                    if (!bOverride & bForDump)
                    {
                        bFileExist = File.Exists(sDestFileName);
                        if (bFileExist)
                        {
                            goto MyEnd;
                        }
                    }

                    if (!File.Exists(AppContentBase.RunInfoDBPathName))
                    {
                        sRet = string.Format(Resources.DoesNotExistOnServerMachine, AppContentBase.RunInfoDBPathName);
                        goto MyEnd;
                    }

                    sRet = ProjectUtils.CheckDataFileFullName(AppContentBase.RunInfoDBPathName);
                    if (sRet != "")
                    {
                        goto MyEnd;
                    }

                    cnSQL = new SqlConnection(SQLDBUtils.GetConnectionString(AppContentBase.RunInfoDBPathName));
                    cnSQL.Open();

                    //Get columns
                    sFlds = SchemaUtils.GetProcValFieldsEx();
                    sRet = SQLDBUtils.GetSQLSchemaForProcessValuesInsert(AOLConstants.StringTabForBCP, out sSchema);
                    if (sRet.Length > 0)
                        goto MyEnd;

                    //Create schema file to indicate the export format.
                    sRet = FileFolderUtils.PutFileContentWithEncoding(Path.Combine(sProjectWorkDirTop, "Schema.fmt"), Encoding.Default, sSchema);
                    if (sRet.Length > 0)
                        goto MyEnd;

                    // The table is qualified with the connection's database name, giving
                    // [RunInfo].[dbo].[ProcessValues] for a database named RunInfo.
                    string sFullTN = $@"[{cnSQL.Database}].[dbo].[{sTxtFileNameWithoutExt}]";
                    sSQL = $"SELECT {sFlds} FROM {sFullTN} ORDER BY ID ";

                    // Header names for the export, joined with tabs. Apart from ID they come from
                    // localized resources, so the header text follows the resource culture.
                    // GetProcValsForDisplay finds the VariableName column by the same resource
                    // string.
                    List<string> lstFldsOrder = new List<string>() { "ID", Resources.ReadOnly, Resources.TagName, Resources.Value, Resources.CharValue, Resources.Quality, Resources.AverageValue, Resources.AverageQuality, Resources.Linktype, Resources.VariableName };
                    sFldsOrder = string.Join(AOLConstants.StringTab, lstFldsOrder);

                    sRet = SQLDBUtils.ExecuteExportTableInfo2TxtFile(cnSQL, sSQL, Path.Combine(sProjectWorkDirTop, $"{sTxtFileNameWithoutExt}.txt"), AOLConstants.StringTabForBCP, sFldsOrder);
                    if (sRet.Length > 0)
                        goto MyEnd;

                    //verify existence of file
                    sSrcFileName = Path.Combine(sProjectWorkDirTop, "ProcessValues.txt");
                    // Confirms that the export actually produced the file before it is copied to
                    // the project folder.
                    if (!File.Exists(sSrcFileName))
                    {
                        sRet = string.Format(Resources.CannotFindDumpedFileOnServerMachine, sSrcFileName);
                        goto MyEnd;
                    }

                    if (bForDump)
                    {
                        File.Copy(sSrcFileName, sDestFileName, true);
                    }
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            MyEnd:
                SQLDBUtils.CloseDBConnection(ref cnSQL);
                if (sRet.Length > 0)
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        /// <summary>
        /// Writes the in-memory tag values into TagVals through a staging table. Rows are built as
        /// tab-separated text with a header and bulk-added to TagValsTemp, then counted. TagVals is
        /// then cleared, refilled from TagValsTemp with one INSERT ... SELECT and counted again,
        /// and the staging table is emptied. A failed or short staging load returns before TagVals
        /// is cleared. An absent or empty tag dictionary returns success without touching the
        /// database.
        /// </summary>
        public static string TagValToTable()
        {
            lock (typeof(RunInfoDBInSSD))
            {
                string sRet = string.Empty;

                string sRoot = string.Empty;
                string sSchema = string.Empty;
                string[] sArFlds = new string[4];
                List<string> sArSavedVals = new List<string>();
                TagCVTB pTagCVTB = null;
                string sSQL = string.Empty;
                string sSQLConfirm = string.Empty;
                SqlConnection cnSQL = null;
                int iRecordCount = 0;

                string sContent = string.Empty;

                try
                {
                    if (AppContentBase.m_dicTIDTagCVTB == null || AppContentBase.m_dicTIDTagCVTB.Count() <= 0)
                        goto MyEnd;

                    //RunInfoDB first
                    SQLDBUtils.CreateRunInfoDB(AppContentBase.ProjectName, AppContentBase.ProjectTopDir);

                    sRet = AppUtils.CheckWorkDir(AppContentBase.AOLSysWorkDir);
                    if (sRet.Length > 0)
                    {
                        goto MyEnd;
                    }

                    sRoot = DataSvrDLLAppContent.m_AOLSysWorkDirTop;
                    sRet = AppUtils.CheckWorkDir(sRoot);
                    if (sRet.Length > 0)
                    {
                        goto MyEnd;
                    }

                    sRet = ProjectUtils.CheckDataFileFullName(AppContentBase.RunInfoDBPathName);
                    if (sRet != "")
                    {
                        goto MyEnd;
                    }

                    cnSQL = new SqlConnection(SQLDBUtils.GetConnectionString(AppContentBase.RunInfoDBPathName));
                    cnSQL.Open();


                    //create TagvalsTemp (including deletion) and insert records
                    sSQL = "DELETE FROM TagValsTemp";
                    sSQLConfirm = "SELECT COUNT(*) As MyCount FROM TagValsTemp";
                    // The staging table is emptied first; otherwise the count confirmed after the
                    // bulk add would include leftover rows.
                    sRet = SQLDBUtils.ChangeAndConfirm(cnSQL, sSQL, sSQLConfirm, 0);
                    if (sRet.Length > 0)
                        goto MyEnd;

                    // sArFlds first holds the header and is then reused as the buffer for every
                    // data row. string.Join builds a new string each time, so reusing the array
                    // does not alter rows already added.
                    sArFlds[0] = "TID";
                    sArFlds[1] = "Value";
                    sArFlds[2] = "CharVal";
                    sArFlds[3] = "Quality";

                    //Prepare the content

                    sRet = SQLDBUtils.GetSQLSchemaForTagValsBulkInsertWithoutName(AOLConstants.StringTabForBCP, out sSchema);
                    if (sRet.Length > 0)
                        goto MyEnd;

                    sArSavedVals.Add(string.Join("\t", sArFlds));
                    try
                    {
                        // Rows follow the order of m_lstTagCVTBTID, not dictionary order. An ID in
                        // the list with no dictionary entry makes the indexer throw, and the inner
                        // catch turns that into the returned message.
                        foreach (string sTID in AppContentBase.m_lstTagCVTBTID)
                        {
                            pTagCVTB = AppContentBase.m_dicTIDTagCVTB[sTID];

                            //resort record as given  in LinkDataServer.TagValsTemp table fields.
                            sArFlds[0] = pTagCVTB.TID.ToString();
                            // String tags write -9999 into Value and their text into CharVal. All
                            // other types format the number with AOLConstants.Culture_enUS rather
                            // than the current culture and leave CharVal empty.
                            if (pTagCVTB.ValueDataType == (short)TagDataType.PDString)
                            {
                                sArFlds[1] = (-9999f).ToString();
                                sArFlds[2] = pTagCVTB.CharVal;
                            }
                            else
                            {
                                //20080919  Have to add explicite double format since default rounding in exportation of data getting from OLEDB has digital issue.
                                sArFlds[1] = pTagCVTB.Value.ToString(AOLConstants.Culture_enUS);
                                sArFlds[2] = "";
                            }

                            // Quality is written as the text that QualUtils.QualInt2C returns, not
                            // as the raw integer.
                            sArFlds[3] = QualUtils.QualInt2C(pTagCVTB.ValQual);
                            sArSavedVals.Add(string.Join("\t", sArFlds));
                        }

                        // The header row is excluded: three tags give four lines and an expected
                        // count of 3 for both TagValsTemp and TagVals.
                        iRecordCount = sArSavedVals.Count - 1;

                        sContent = string.Join("\r\n", sArSavedVals);

                        // The content goes through the shared run-info connection with TagVals.txt
                        // as the file name in the top work dir; the tab-based schema built above
                        // describes its columns.
                        sRet = SQLDBUtils.AddNewRsFromContentStringViaCN(RunInfoDBUtils.m_cnRunInfoDBSQL, sRoot, AOLConstants.StringSemicolon, sSchema, "TagVals.txt", sContent,
                            "TagValsTemp (TID, [Value], CharVal, Quality)", "SELECT TID, [Value], CharVal, Quality");
                        if (sRet.Length > 0)
                            goto MyEnd;

                        sSQLConfirm = "SELECT COUNT(*) As MyCount FROM TagValsTemp";
                        // No change statement is passed; the COUNT(*) is confirmed against
                        // iRecordCount, and any failure is wrapped in a message naming
                        // TagValsTemp.
                        sRet = SQLDBUtils.ChangeAndConfirmCustom(AppContentBase.ProjectTopDir, cnSQL, "", sSQLConfirm, iRecordCount);
                        if (sRet.Length > 0)
                        {
                            sRet = string.Format(Resources.ErrorEncounteredWhileConfirmingTheNumberOfRecordsInTable, "TagValsTemp", sRet);
                            goto MyEnd;
                        }

                        sSQL = "DELETE FROM TagVals";
                        sSQLConfirm = "SELECT COUNT(*) As MyCount FROM TagVals";
                        sRet = SQLDBUtils.ChangeAndConfirm(cnSQL, sSQL, sSQLConfirm, 0);
                        if (sRet.Length > 0)
                            goto MyEnd;

                        // Copies the staged rows in one statement after TagVals has been emptied,
                        // so TagVals ends with exactly the staged set, which the count check below
                        // confirms.
                        sSQL = "INSERT INTO TagVals (TID, [Value], CharVal, Quality) SELECT  TID, [Value], CharVal, Quality FROM TagValsTemp";
                        sRet = SQLDBUtils.ExecuteNonQuery(cnSQL, sSQL);
                        if (sRet.Length > 0)
                            goto MyEnd;

                        sSQLConfirm = "SELECT COUNT(*) As MyCount FROM TagVals";
                        sRet = SQLDBUtils.ConfirmCount(cnSQL, sSQLConfirm, iRecordCount);
                        if (sRet.Length > 0)
                        {
                            sRet = string.Format(Resources.ErrorEncounteredWhileConfirmingTheNumberOfRecordsInTable, "TagVals", sRet);
                            goto MyEnd;
                        }

                        // Clearing the staging table leaves it empty for the next call; the data
                        // now lives only in TagVals.
                        sSQL = "DELETE FROM TagValsTemp";
                        sSQLConfirm = "SELECT COUNT(*) As MyCount FROM TagValsTemp";
                        sRet = SQLDBUtils.ChangeAndConfirm(cnSQL, sSQL, sSQLConfirm, 0);
                        if (sRet.Length > 0)
                            goto MyEnd;
                    }
                    catch (Exception ex)
                    {
                        // The inner catch records the exception and jumps to MyEnd, so the outer
                        // catch only sees failures from the setup before the loop.
                        sRet = ex.Message + "\r\n" + ex.StackTrace;
                        goto MyEnd;
                    }
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            MyEnd:
                SQLDBUtils.CloseDBConnection(ref cnSQL);
                if (sRet.Length > 0)
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        /// <summary>
        /// Dispatches one of five process-value actions chosen by iAct: 1 reads the table for
        /// display into sFileContent, 2 dumps it to the project file using bOverride and reporting
        /// bFileExist, 3 loads it from the project file, 4 calls CVTable.CreProcVals, and 5 clears
        /// the table. Any other iAct does nothing and returns an empty string. Both out values are
        /// set before the switch so they are defined on every path. This method takes no lock
        /// itself.
        /// </summary>
        public static string ProcessValues(short iAct, string CliPCName, bool bOverride, out bool bFileExist, out string sFileContent)
        {
            string sRet = string.Empty;

            sFileContent = "";
            bFileExist = false;

            try
            {
                switch (iAct)
                {
                    case 1://Load Proc Vals From DB
                        // sFileContent is passed by ref, so the display text flows straight into
                        // the out parameter.
                        sRet = GetProcValsForDisplay(CliPCName, ref sFileContent);
                        if (sRet.Length > 0)
                        {
                            goto MyEnd;
                        }
                        break;
                    case 2://Dump Proc Vals to File
                        sRet = DumpProcVals(CliPCName, bOverride, true, ref bFileExist);
                        if (sRet.Length > 0)
                        {
                            goto MyEnd;
                        }
                        break;
                    case 3://Load Proc Vals From File
                        sRet = LoadProcValsFromFile(CliPCName);
                        if (sRet.Length > 0)
                        {
                            goto MyEnd;
                        }
                        break;
                    case 4://Create Proc
                        sRet = CVTable.CreProcVals(CliPCName);
                        if (sRet.Length > 0)
                        {
                            goto MyEnd;
                        }
                        break;
                    case 5://Delete Proc Vals
                        sRet = DelProcVals();
                        if (sRet.Length > 0)
                        {
                            goto MyEnd;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }

        MyEnd:
            if (sRet.Length > 0)
            {
                sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
            }
            return sRet;
        }

        /// <summary>
        /// Builds display text for ProcessValues. It exports the table into the client work folder
        /// without touching the project file, reads that file back, and strips the variable prefix
        /// from each name in the VariableName column. On success, sFileContent holds the lines
        /// rejoined with the first entry of AOLConstants.StringArrayNewLine. If prefix removal
        /// fails midway, sFileContent still holds the unmodified file text.
        /// </summary>
        public static string GetProcValsForDisplay(string ClientFolderName, ref string sFileContent)
        {
            string sRet = string.Empty;

            string sFileName = string.Empty;

            bool bFileExist = false;

            string[] sArAllLines = null;
            string[] sArFlds = null;
            int iTagName = -1;

            try
            {
                sFileContent = "";

                if (!File.Exists(AppContentBase.RunInfoDBPathName))
                {
                    sRet = string.Format(Resources.DoesNotExistOnServerMachine, AppContentBase.RunInfoDBPathName);
                    goto MyEnd;
                }


                sRet = AppUtils.CheckWorkDir(AppContentBase.AOLSysWorkDir);
                if (sRet.Length > 0)
                {
                    goto MyEnd;
                }

                sRet = AppUtils.CheckWorkDir(DataSvrDLLAppContent.m_AOLSysWorkDirTop);
                if (sRet.Length > 0)
                {
                    goto MyEnd;
                }

                //1. dump ProcessValues to txt file
                sRet = DumpProcVals(ClientFolderName, true, false, ref bFileExist);
                if (sRet.Length > 0)
                {
                    goto MyEnd;
                }

                string sClientDir;
                // The client folder is resolved again with the same check DumpProcVals applied, to
                // find the file it wrote.
                sRet = GetClientWorkDir(DataSvrDLLAppContent.m_AOLSysWorkDirTop, ClientFolderName, out sClientDir);
                if (sRet.Length > 0)
                {
                    goto MyEnd;
                }
                sFileName = Path.Combine(sClientDir, "ProcessValues.txt");
                if (!File.Exists(sFileName))
                {
                    sRet = string.Format(Resources.CannotFindTheDumpedFileOnServerMachine, sFileName);
                    goto MyEnd;
                }

                if (!FileFolderUtils.GetFileContent(sFileName, out sFileContent))
                {
                    sRet = string.Format(Resources.ErrorEncounteredWhileGettingTheContentOfFile, sFileName);
                    goto MyEnd;
                }

                //2. remove variable prefix
                if (!string.IsNullOrEmpty(sFileContent))
                {
                    // Lines are split without dropping empty entries, so line positions and a
                    // trailing empty line survive the rejoin below.
                    sArAllLines = sFileContent.Split(AOLConstants.StringArrayNewLine, StringSplitOptions.None);
                    for (int i = 0; i < sArAllLines.Length; i++)
                    {
                        sArFlds = sArAllLines[i].Split(AOLConstants.CharTabArray);
                        // The header row is only scanned, not rewritten, and if several columns
                        // match, the last one wins. If none matches, iTagName stays -1 and every
                        // data row is rejoined unchanged.
                        if (i == 0)
                        {
                            for (int j = 0; j < sArFlds.Length; j++)
                            {
                                if (sArFlds[j].Equals(Resources.VariableName))
                                {
                                    iTagName = j;
                                }
                            }
                        }
                        else
                        {
                            // The loop runs up to each row's own length, so a row shorter than the
                            // header, such as a trailing empty line, is left as it is instead of
                            // being indexed out of range.
                            for (int j = 0; j < sArFlds.Length; j++)
                            {
                                if (j == iTagName)
                                {
                                    string sVID = "";
                                    string sTagName = sArFlds[j];
                                    // RemoveVarPrefix rewrites sTagName by ref; a non-empty result
                                    // aborts the whole conversion.
                                    sRet = NameUtils.RemoveVarPrefix(ref sTagName, ref sVID);
                                    if (sRet.Length > 0)
                                        goto MyEnd;
                                    sArFlds[j] = sTagName;
                                    break;
                                }
                            }

                            // Fields are rejoined with the first character of
                            // AOLConstants.CharTabArray, the same separator set used for the
                            // split.
                            sArAllLines[i] = string.Join(AOLConstants.CharTabArray[0].ToString(), sArFlds);
                        }
                    }

                    sFileContent = string.Join(AOLConstants.StringArrayNewLine[0], sArAllLines);
                }
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }

        MyEnd:
            if (sRet.Length > 0)
            {
                sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
            }
            return sRet;
        }

        /// <summary>
        /// Reads the UGUIInteractive flag for a computer from CliSettings. When no row exists, it
        /// inserts one with only ComputerName and queries again, so a new row's flag is whatever
        /// the table supplies for an omitted column. The out flag stays false unless the final read
        /// succeeds. A DBNull value makes the bool cast throw, and the catch returns that as an
        /// error.
        /// </summary>
        public static string GetUGUIInteractiveFlag(string sClientName, out bool bUGUIInteractive)
        {
            lock (typeof(RunInfoDBInSSD))
            {
                string sRet = "";
                SqlConnection cn = null;
                bUGUIInteractive = false;
                DataTable rs = null;

                bUGUIInteractive = false;

                try
                {
                    SQLDBUtils.CreateRunInfoDB(AppContentBase.ProjectName, AppContentBase.ProjectTopDir);

                    sRet = ProjectUtils.CheckDataFileFullName(AppContentBase.RunInfoDBPathName);
                    if (sRet != "")
                    {
                        goto MyEnd;
                    }

                    cn = new SqlConnection(SQLDBUtils.GetConnectionString(AppContentBase.RunInfoDBPathName));
                    cn.Open();

                    // Single quotes are doubled for the SQL string literal and null becomes an
                    // empty name; for example a'b becomes a''b.
                    string sComputerName = (sClientName ?? "").Replace("'", "''");
                    string sql = $"SELECT * FROM CliSettings WHERE ComputerName='{sComputerName}'";
                    sRet = SQLDBUtils.GetCliRS(cn, sql, out rs);
                    if (sRet != "")
                        goto MyEnd;

                    //If no record found, insert
                    if (rs.Rows.Count <= 0)
                    {
                        rs.Clear();
                        rs.Dispose();
                        rs = null;

                        sRet = SQLDBUtils.ExecuteNonQuery(cn, $"INSERT INTO CliSettings (ComputerName) VALUES ('{sComputerName}')");
                        if (sRet != "")
                            goto MyEnd;

                        //query again
                        sRet = SQLDBUtils.GetCliRS(cn, sql, out rs);
                        if (sRet != "")
                            goto MyEnd;
                    }

                    // rs now holds the row that was found or just inserted; if several rows share
                    // the computer name, the first one is used.
                    bUGUIInteractive = (bool)rs.Rows[0]["UGUIInteractive"];
                    if (rs != null)
                    {
                        rs.Clear();
                        rs.Dispose();
                        rs = null;
                    }
                    SQLDBUtils.CloseDBConnection(ref cn);
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            MyEnd:
                if (rs != null)
                {
                    rs.Clear();
                    rs.Dispose();
                    rs = null;
                }
                SQLDBUtils.CloseDBConnection(ref cn);
                if (sRet != "")
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        /// <summary>
        /// Sets UGUIInteractive to 1 or 0 for the matching CliSettings row, escaping quotes the
        /// same way as GetUGUIInteractiveFlag. It only updates an existing row;
        /// GetUGUIInteractiveFlag is the method that inserts a missing one.
        /// </summary>
        public static string UpdateUGUIInteractiveFlag(string sClientName, bool bUGUIInteractive)
        {
            lock (typeof(RunInfoDBInSSD))
            {
                string sRet = "";
                SqlConnection cn = null;

                try
                {
                    SQLDBUtils.CreateRunInfoDB(AppContentBase.ProjectName, AppContentBase.ProjectTopDir);

                    sRet = ProjectUtils.CheckDataFileFullName(AppContentBase.RunInfoDBPathName);
                    if (sRet != "")
                    {
                        goto MyEnd;
                    }

                    cn = new SqlConnection(SQLDBUtils.GetConnectionString(AppContentBase.RunInfoDBPathName));
                    cn.Open();

                    string sComputerName = (sClientName ?? "").Replace("'", "''");
                    string sql = $"UPDATE CliSettings SET UGUIInteractive = {(bUGUIInteractive ? 1 : 0)} WHERE ComputerName='{sComputerName}'";
                    sRet = SQLDBUtils.ExecuteNonQuery(cn, sql);
                    if (sRet != "")
                        goto MyEnd;

                    SQLDBUtils.CloseDBConnection(ref cn);
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            MyEnd:
                SQLDBUtils.CloseDBConnection(ref cn);

                if (sRet != "")
                {
                    sRet += $"\r\nRoutine={MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().ToString()}";
                }
                return sRet;
            }
        }

        #endregion //Functions should only be called within DataServer
    }
}
