using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using RalraRex.Components;
using RalraRex.Utilities;

namespace RalraRex.DatabaseV2
{
    /// <summary>
    /// The backup selection: what the service backs up, kept in the backup_selection table of the
    /// settings database, which the service and the windows share.
    /// </summary>
    public static class StatePersistence
    {
        private const string SCHEMA = "CREATE TABLE IF NOT EXISTS backup_selection(path TEXT NOT NULL, folder INTEGER NOT NULL, included INTEGER NOT NULL, PRIMARY KEY(path, folder))";

        /// <summary>
        /// The stored selection. Until one has been stored, the user's common folders (desktop,
        /// pictures, documents, favourites and music), less this program's own data folder.
        /// </summary>
        public static FileBrowserStatePersistence getStatePersistence()
        {
            FileBrowserStatePersistence state = new FileBrowserStatePersistence();
            using (SqliteConnection connection = Connections.open(DB.settings))
            {
                using (SqliteCommand command = Connections.command(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='backup_selection'", new object[0]))
                {
                    if (Convert.ToInt64(command.ExecuteScalar()) == 0)
                        return firstRunSelection();
                }
                using (SqliteCommand command = Connections.command(connection, "SELECT path, folder, included FROM backup_selection", new object[0]))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        bool folder = reader.GetInt64(1) != 0;
                        bool included = reader.GetInt64(2) != 0;
                        (folder ? (included ? state.includeFolders : state.excludeFolders) : (included ? state.includeFiles : state.excludeFiles)).Add(reader.GetString(0));
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Stores the selection in place of the one stored.
        /// </summary>
        public static void setStatePersistence(FileBrowserStatePersistence state)
        {
            using (SqliteConnection connection = Connections.open(DB.settings))
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                execute(connection, SCHEMA);
                execute(connection, "DELETE FROM backup_selection");
                foreach (string path in state.includeFolders) execute(connection, "INSERT OR REPLACE INTO backup_selection(path, folder, included) VALUES(@p0, 1, 1)", path);
                foreach (string path in state.excludeFolders) execute(connection, "INSERT OR REPLACE INTO backup_selection(path, folder, included) VALUES(@p0, 1, 0)", path);
                foreach (string path in state.includeFiles) execute(connection, "INSERT OR REPLACE INTO backup_selection(path, folder, included) VALUES(@p0, 0, 1)", path);
                foreach (string path in state.excludeFiles) execute(connection, "INSERT OR REPLACE INTO backup_selection(path, folder, included) VALUES(@p0, 0, 0)", path);
                transaction.Commit();
            }
        }

        private static void execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = Connections.command(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        private static FileBrowserStatePersistence firstRunSelection()
        {
            FileBrowserStatePersistence state = new FileBrowserStatePersistence();
            foreach (Environment.SpecialFolder folder in new[] { Environment.SpecialFolder.Desktop, Environment.SpecialFolder.MyPictures, Environment.SpecialFolder.Personal, Environment.SpecialFolder.Favorites, Environment.SpecialFolder.MyMusic })
            {
                string path = Environment.GetFolderPath(folder);
                if (!String.IsNullOrEmpty(path))
                    state.setDirCheckState(path, true);
            }
            // Under Mono the documents folder is the home folder, which holds the data folder.
            string dataDir = SystemInfo.getResourceDir();
            if (state.folderState(dataDir))
                state.setDirCheckState(dataDir, false);
            return state;
        }
    }
}
