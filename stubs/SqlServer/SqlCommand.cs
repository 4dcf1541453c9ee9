// Stands in for SQL Server's command (System.Data.SqlClient.SqlCommand) over Mono.Data.Sqlite.
// The only T-SQL the code sends that SQLite lacks is the three-part name [db].[dbo].[table]:
// "[x].[dbo]." and "[dbo]." prefixes are reduced before executing; nothing else is translated.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand : IDisposable
    {
        private SqliteCommand m_cmd;

        public SqlCommand(string sCommandText, SqlConnection cn)
        {
            if (cn == null || cn.m_cnSqlite == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            m_cmd = cn.m_cnSqlite.CreateCommand();
            m_cmd.CommandText = Regex.Replace(sCommandText, @"(\[[^\]]*\]\.)?\[dbo\]\.", "", RegexOptions.IgnoreCase);
        }

        public SqliteParameterCollection Parameters
        {
            get { return m_cmd.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            return m_cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return m_cmd.ExecuteScalar();
        }

        public IDataReader ExecuteReader()
        {
            return m_cmd.ExecuteReader();
        }

        public void Dispose()
        {
            m_cmd.Dispose();
        }
    }
}
