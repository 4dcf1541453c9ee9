/*
 * Builds one throwaway sample project per instance under the temp folder, in DataSvrTests/<8-hex
 * id>/Sample<id>. The plant files are copied in, the configuration DB is created by running the
 * schema and sample scripts through SQLite, and the runtime copy is made from it. Reset clears the
 * library's static tables and connections, both before a project is built and in Dispose. Open
 * hands back a DMaster pointed at this folder. Exec and Query open a new SQLite connection on each
 * call.
 */
using System;
using System.Data;
using System.IO;
using AOLUtils;
using Mono.Data.Sqlite;
using WelveNex;

namespace DataSvrDLL.Tests
{
    // A fresh temporary projects folder holding the sample project: its configuration DB built from
    // src/ConfigDBSchema.sql + examples/SampleProject.sql, a ready runtime copy (SSDRTConfig) unless
    // asked not to, and the plant files of examples/Plant. Dispose resets what a test loaded.
    public sealed class TestProject : IDisposable
    {
        /// <summary>
        /// Found once per process, by walking up from the test assembly's folder.
        /// </summary>
        public static readonly string RepoDir = FindRepoDir();
        public readonly string ProjectsDir;
        public readonly string Name;
        public readonly string TopDir;

        public TestProject(bool bRuntimeCopy = true)
        {
            Reset();
            // Eight hex characters of a new GUID keep the folder and project name of each instance
            // apart.
            string sID = Guid.NewGuid().ToString("N").Substring(0, 8);
            Name = "Sample" + sID;
            ProjectsDir = Path.Combine(Path.GetTempPath(), "DataSvrTests", sID);
            TopDir = Path.Combine(ProjectsDir, Name);
            Directory.CreateDirectory(Path.Combine(TopDir, "Plant"));
            foreach (string sFile in Directory.GetFiles(Path.Combine(RepoDir, "examples", "Plant")))
            {
                File.Copy(sFile, Path.Combine(TopDir, "Plant", Path.GetFileName(sFile)));
            }
            // The schema and sample scripts run as one command, against a file that this first
            // connection creates.
            Exec(ConfigDB, File.ReadAllText(Path.Combine(RepoDir, "src", "ConfigDBSchema.sql")) +
                           File.ReadAllText(Path.Combine(RepoDir, "examples", "SampleProject.sql")));
            File.WriteAllBytes(Path.Combine(TopDir, "AOLConfig_log.ldf"), new byte[0]);
            if (bRuntimeCopy)
            {
                // Copied after the scripts, so the runtime copy starts identical; Sql keeps the
                // two in step afterwards.
                File.Copy(ConfigDB, RuntimeDB);
                File.WriteAllBytes(Path.Combine(TopDir, FileNames.SSDRTConfigLogFileName), new byte[0]);
            }
        }

        public string ConfigDB { get { return Path.Combine(TopDir, FileNames.ConfigDataFileName); } }
        public string RuntimeDB { get { return Path.Combine(TopDir, FileNames.SSDRTConfigDataFileName); } }
        public string PlantFile(string sName) { return Path.Combine(TopDir, "Plant", sName + ".txt"); }

        // Changes rows of the configuration DB and of its runtime copy when there is one.
        public void Sql(string sSql)
        {
            Exec(ConfigDB, sSql);
            // Without a runtime copy (bRuntimeCopy false), only the configuration DB changes.
            if (File.Exists(RuntimeDB))
            {
                Exec(RuntimeDB, sSql);
            }
        }

        // A DMaster whose project is this one (the host sets ProjectPath before ProjectName).
        public DMaster Open()
        {
            DMaster xDM = new DMaster();
            xDM.ProjectPath = ProjectsDir;
            xDM.ProjectName = Name;
            return xDM;
        }

        // Loads the runtime copy's configuration as ReLoadRTCfg does, without the lists and the
        // service: Setup, sections, models, tags, signals, variables. "" or the errors.
        public static string LoadConfig()
        {
            int iStatus;
            var cn = DataSvrDLLAppContent.GetSSDRTCfgDBCn();
            // The messages are joined, so "" means that every loader returned "". The connection
            // is closed after the last loader.
            string sMsg = DataSvrDLLAppContent.LoadSetup(cn, out iStatus) + DataSvrDLLAppContent.LoadSections(cn) +
                          DataSvrDLLAppContent.LoadModels() + CVTable.LoadTags(cn) + DataSvrDLLAppContent.LoadSigs(cn) + CVTable.LoadVars(cn);
            DataSvrDLLAppContent.CloseSSDRTCfgDBCn();
            return sMsg;
        }

        public static void Exec(string sDBFile, string sSql)
        {
            // A plain Data Source: SQLite creates the file when it is missing.
            using (SqliteConnection cn = new SqliteConnection("Data Source=" + sDBFile))
            {
                cn.Open();
                using (SqliteCommand cmd = new SqliteCommand(sSql, cn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static DataTable Query(string sDBFile, string sSql)
        {
            using (SqliteConnection cn = new SqliteConnection("Data Source=" + sDBFile))
            {
                cn.Open();
                using (SqliteCommand cmd = new SqliteCommand(sSql, cn))
                using (SqliteDataReader xReader = cmd.ExecuteReader())
                {
                    DataTable rs = new DataTable();
                    // All rows are read into the table before the reader and connection are
                    // disposed.
                    rs.Load(xReader);
                    return rs;
                }
            }
        }

        // Empties the static tables and closes the connections the loaders and run-info jobs use.
        public static void Reset()
        {
            DataSvrDLLAppContent.CloseSSDRTCfgDBCn();
            SQLDBUtils.CloseDBConnection(ref RunInfoDBUtils.m_cnRunInfoDBSQL);
            DataSvrDLLAppContent.ClearTagCols();
            DataSvrDLLAppContent.m_dicMIDModelRT.Clear();
            AppContentBase.m_dicSectionIDSection.Clear();
            DataSvrDLLAppContent.m_CvtbTids = "";
            DataSvrDLLAppContent.m_CvtbNames = "";
            DataSvrDLLAppContent.m_CvtbTypes = "";
            DataSvrDLLAppContent.m_FirstTimeCfgLoading = true;
        }

        public void Dispose()
        {
            Reset();
            // Read before the project folder goes; the work directory's parent is deleted only
            // when its path contains this project's name.
            string sWorkDir = DataSvrDLLAppContent.m_AOLSysWorkDirTop;
            try
            {
                Directory.Delete(ProjectsDir, true);
                if (sWorkDir.Contains(Name))
                {
                    Directory.Delete(Path.GetDirectoryName(sWorkDir), true);
                }
            }
            catch (IOException)
            {
            }
        }

        private static string FindRepoDir()
        {
            string sDir = Path.GetDirectoryName(typeof(TestProject).Assembly.Location);
            // If no parent holds src/DataSvrDLL.csproj, GetDirectoryName eventually returns null
            // and Path.Combine throws.
            while (!File.Exists(Path.Combine(sDir, "src", "DataSvrDLL.csproj")))
            {
                sDir = Path.GetDirectoryName(sDir);
            }
            return sDir;
        }
    }
}
