using System.IO;
using Mono.Data.Sqlite;
using RalraRex.Utilities;

namespace RalraRex.DatabaseV2
{
    /// <summary>
    /// The local SQLite files, each &lt;name&gt;.db under the resource dir: file_cache holds the
    /// sync folder's journal, settings the settings and key/value tables.
    /// </summary>
    public enum DB { file_cache, settings }

    internal static class Connections
    {
        private const string FILE_CACHE_SCHEMA = "CREATE TABLE IF NOT EXISTS file_journal(path TEXT NOT NULL, fileName TEXT NOT NULL, hash TEXT NOT NULL DEFAULT '', resourceId TEXT, servertime DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY(path, fileName));"
            + "CREATE INDEX IF NOT EXISTS file_journal_resourceId ON file_journal(resourceId);";
        private const string SETTINGS_SCHEMA = "CREATE TABLE IF NOT EXISTS settings(name TEXT PRIMARY KEY, value TEXT NOT NULL);"
            + "CREATE TABLE IF NOT EXISTS kvstore(name TEXT PRIMARY KEY, value TEXT NOT NULL);";

        /// <summary>
        /// Opens the file, creating it and its tables on first use. Both programs open the same
        /// files; a locked file is retried for up to 30 s.
        /// </summary>
        internal static SqliteConnection open(DB db)
        {
            string file = Path.Combine(SystemInfo.getResourceDir(), db.ToString() + ".db");
            SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Version=3;Default Timeout=30");
            connection.Open();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = db == DB.file_cache ? FILE_CACHE_SCHEMA : SETTINGS_SCHEMA;
                command.ExecuteNonQuery();
            }
            return connection;
        }

        internal static SqliteCommand command(SqliteConnection connection, string sql, object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command;
        }
    }
}
