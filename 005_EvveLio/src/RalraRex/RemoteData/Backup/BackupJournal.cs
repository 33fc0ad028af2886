using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using RalraRex.DatabaseV2;
using RalraRex.ResourceLimits;

namespace RalraRex.RemoteData.Backup
{
    /// <summary>
    /// What this device has backed up: one row per file the server stored, with the size, the
    /// modification time and the MD5 it had then, in the backup_journal table of the file_cache
    /// database.
    /// </summary>
    internal static class BackupJournal
    {
        private const string SCHEMA = "CREATE TABLE IF NOT EXISTS backup_journal(path TEXT PRIMARY KEY, size INTEGER NOT NULL, modified INTEGER NOT NULL, checksum TEXT NOT NULL, resourceId TEXT NOT NULL)";

        internal class Entry
        {
            public string path = "";
            public long size;
            public long modified;
            public string checksum = "";
            public string resourceId = "";
        }

        private static SqliteConnection open()
        {
            SqliteConnection connection = Connections.open(DB.file_cache);
            using (SqliteCommand command = Connections.command(connection, SCHEMA, new object[0]))
            {
                command.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>
        /// Every entry, by path.
        /// </summary>
        internal static Dictionary<string, Entry> load()
        {
            Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.Ordinal);
            using (SqliteConnection connection = open())
            using (SqliteCommand command = Connections.command(connection, "SELECT path, size, modified, checksum, resourceId FROM backup_journal", new object[0]))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    Entry e = new Entry();
                    e.path = reader.GetString(0);
                    e.size = reader.GetInt64(1);
                    e.modified = reader.GetInt64(2);
                    e.checksum = reader.GetString(3);
                    e.resourceId = reader.GetString(4);
                    entries[e.path] = e;
                }
            }
            return entries;
        }

        internal static void put(Entry e)
        {
            using (SqliteConnection connection = open())
            using (SqliteCommand command = Connections.command(connection, "INSERT OR REPLACE INTO backup_journal(path, size, modified, checksum, resourceId) VALUES(@p0, @p1, @p2, @p3, @p4)", new object[] { e.path, e.size, e.modified, e.checksum, e.resourceId ?? "" }))
            {
                command.ExecuteNonQuery();
            }
        }

        internal static BackupQuickStat stats()
        {
            using (SqliteConnection connection = open())
            using (SqliteCommand command = Connections.command(connection, "SELECT COUNT(*), IFNULL(SUM(size), 0) FROM backup_journal", new object[0]))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                reader.Read();
                return new BackupQuickStat(reader.GetInt64(0), reader.GetInt64(1));
            }
        }
    }
}
