using System;
using Mono.Data.Sqlite;

namespace RalraRex.DatabaseV2
{
    public static class StandardQueries
    {
        /// <summary>
        /// The first column of the first row as an int; 0 when there is no row or it is null.
        /// </summary>
        public static int executeScalarInt(string sql, DB db)
        {
            object value = executeScalar(sql, db);
            if (value == null || value == DBNull.Value) { return 0; }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The number of rows the query returns.
        /// </summary>
        public static long countOnly(string sql, DB db)
        {
            return Convert.ToInt64(executeScalar("SELECT COUNT(*) FROM (" + sql.Trim().TrimEnd(';') + ")", db));
        }

        /// <summary>Values are bound to @p0, @p1, ... in order.</summary>
        internal static object executeScalar(string sql, DB db, params object[] values)
        {
            using (SqliteConnection connection = Connections.open(db))
            using (SqliteCommand command = Connections.command(connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        internal static void executeNonQuery(string sql, DB db, params object[] values)
        {
            using (SqliteConnection connection = Connections.open(db))
            using (SqliteCommand command = Connections.command(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
