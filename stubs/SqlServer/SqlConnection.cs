// Stands in for SQL Server's client connection (System.Data.SqlClient.SqlConnection).
// A database is one SQLite file (Mono.Data.Sqlite) at the data file (.mdf) path that the
// connection string names with AttachDbFilename; its log file (<name>_log.ldf beside it) is an
// empty companion file, created when missing, so that code copying data/log pairs works.
// Opening a missing data file fails, as attaching one does on SQL Server.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal SqliteConnection m_cnSqlite;

        public SqlConnection(string sConnectionString)
        {
            ConnectionString = sConnectionString;
        }

        public string ConnectionString { get; }

        public string Database
        {
            get { return Path.GetFileNameWithoutExtension(DataFile); }
        }

        public ConnectionState State
        {
            get { return m_cnSqlite == null ? ConnectionState.Closed : m_cnSqlite.State; }
        }

        private string DataFile
        {
            get
            {
                DbConnectionStringBuilder xBuilder = new DbConnectionStringBuilder();
                xBuilder.ConnectionString = ConnectionString;
                object oFile;
                return xBuilder.TryGetValue("AttachDbFilename", out oFile) ? oFile.ToString() : "";
            }
        }

        public void Open()
        {
            string sDataFile = DataFile;
            if (!File.Exists(sDataFile))
            {
                throw new InvalidOperationException("Cannot attach the database file \"" + sDataFile + "\": it does not exist.");
            }
            string sLogFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sDataFile)),
                Path.GetFileNameWithoutExtension(sDataFile) + "_log.ldf");
            if (!File.Exists(sLogFile))
            {
                File.WriteAllBytes(sLogFile, new byte[0]);
            }
            m_cnSqlite = new SqliteConnection("Data Source=" + sDataFile + ";FailIfMissing=True");
            m_cnSqlite.Open();
        }

        public void Close()
        {
            if (m_cnSqlite != null)
            {
                m_cnSqlite.Dispose();
                m_cnSqlite = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
