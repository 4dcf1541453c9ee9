/*
 * Shared static connection to the run-info database, opened by SQLDBUtils.CreateRunInfoDB.
 */
using System.Data.SqlClient;

namespace AOLUtils
{
    public static class RunInfoDBUtils
    {
        public static SqlConnection m_cnRunInfoDBSQL;
    }
}
