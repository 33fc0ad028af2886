using System;
using System.IO;
using EvveLio.Request.RequestObjects;
using RalraRex.DatabaseV2;

namespace RalraRex.RemoteData.FileManagement
{
    /// <summary>
    /// The sync folder's journal (file_journal in the file_cache store): one row per folder and
    /// file the server knows, keyed by its journal path, which is the {syncfolder} token, then
    /// the parts below the sync folder, each led by a backslash. path holds the containing
    /// folder's journal path with a trailing backslash, fileName the entry's own name; the sync
    /// folder itself is the row ('', '{syncfolder}'). Folders have an empty hash, files their
    /// MD5. Disk paths and journal paths are both accepted wherever a path is taken.
    /// </summary>
    public class FileManagement : IDisposable
    {
        internal const string SYNC_FOLDER_TOKEN = "{syncfolder}";

        private string _syncPath;

        /// <summary>
        /// The sync folder is read once here, as the Indexer reads it. Only the sync dataset has
        /// a journal on this side.
        /// </summary>
        public FileManagement(DataSet dataset)
        {
            _syncPath = SharedStack.GlobalSettings.Settings.GetSetting(SharedStack.GlobalSettings.Settings.SettingKey.SyncFolderPath).value;
        }

        public string getResourceIdByPath(string diskPath)
        {
            string parent, name;
            if (!split(toSyncPath(diskPath), out parent, out name)) { return ""; }
            object id = StandardQueries.executeScalar("SELECT resourceId FROM file_journal WHERE path=@p0 AND fileName=@p1", DB.file_cache, parent, name);
            return id == null || id == DBNull.Value ? "" : id.ToString();
        }

        /// <summary>
        /// True while the folder exists on disk: nothing records when a folder's files were last
        /// compared, so an existing folder is always compared again.
        /// </summary>
        public bool folderRequiresUpdate(string folder)
        {
            string syncPath = toSyncPath(folder);
            return syncPath != null && Directory.Exists(syncPathToFileSystemPath(syncPath));
        }

        /// <summary>
        /// Puts the sync folder in place of the token; the rest keeps its backslashes.
        /// </summary>
        public string syncPathToFileSystemPath(string syncPath)
        {
            if (syncPath == null || !syncPath.StartsWith(SYNC_FOLDER_TOKEN, StringComparison.Ordinal)) { return syncPath; }
            return _syncPath.TrimEnd('\\', '/') + syncPath.Substring(SYNC_FOLDER_TOKEN.Length);
        }

        public bool resourceIdExists(string resourceId)
        {
            return !String.IsNullOrEmpty(fullPathFromResourceId(resourceId));
        }

        public string fullPathFromResourceId(string resourceId)
        {
            if (String.IsNullOrEmpty(resourceId)) { return ""; }
            object path = StandardQueries.executeScalar("SELECT path || fileName FROM file_journal WHERE resourceId=@p0 LIMIT 1", DB.file_cache, resourceId);
            return path == null || path == DBNull.Value ? "" : path.ToString();
        }

        public void Dispose()
        {
        }

        #region journal paths and rows

        /// <summary>
        /// The journal path of a disk path in the sync folder (either separator), a journal path
        /// unchanged, or null for a path outside the sync folder.
        /// </summary>
        internal string toSyncPath(string path)
        {
            if (String.IsNullOrEmpty(path)) { return null; }
            if (path.StartsWith(SYNC_FOLDER_TOKEN, StringComparison.Ordinal)) { return path.TrimEnd('\\'); }
            string root = _syncPath.Replace('/', '\\').TrimEnd('\\');
            string full = path.Replace('/', '\\').TrimEnd('\\');
            if (root.Length == 0) { return null; }
            if (full == root) { return SYNC_FOLDER_TOKEN; }
            if (!full.StartsWith(root + "\\", StringComparison.Ordinal)) { return null; }
            return SYNC_FOLDER_TOKEN + full.Substring(root.Length);
        }

        /// <summary>
        /// '{syncfolder}\a\b' into the path '{syncfolder}\a\' and the name 'b'.
        /// </summary>
        internal static bool split(string syncPath, out string parent, out string name)
        {
            parent = name = null;
            if (syncPath == null) { return false; }
            int i = syncPath.LastIndexOf('\\');
            parent = syncPath.Substring(0, i + 1);
            name = syncPath.Substring(i + 1);
            return true;
        }

        internal class JournalRow
        {
            public string path = "";
            public string hash = "";
            public string resourceId = "";
        }

        /// <summary>The row of a journal path (path is the joined path), or null.</summary>
        internal JournalRow getEntry(string syncPath)
        {
            string parent, name;
            if (!split(syncPath, out parent, out name)) { return null; }
            foreach (JournalRow row in CollectionQueries.GetQueryResult("SELECT path || fileName AS path, hash, resourceId FROM file_journal WHERE path='" + Database.DBUtils.sqliteEscapeString(parent) + "' AND fileName='" + Database.DBUtils.sqliteEscapeString(name) + "'", DB.file_cache, typeof(JournalRow)))
                return row;
            return null;
        }

        /// <summary>
        /// Files in the folder with the hash, for telling a rename from a new file.
        /// </summary>
        internal System.Collections.Generic.List<object> getFilesWithHash(string parentSyncPath, string hash)
        {
            return CollectionQueries.GetQueryResult("SELECT path || fileName AS path, hash, resourceId FROM file_journal WHERE path='" + Database.DBUtils.sqliteEscapeString(parentSyncPath.TrimEnd('\\') + "\\") + "' AND hash='" + Database.DBUtils.sqliteEscapeString(hash) + "'", DB.file_cache, typeof(JournalRow));
        }

        /// <summary>Every row below a folder.</summary>
        internal System.Collections.Generic.List<object> getRowsBelow(string syncPath)
        {
            string below = syncPath + "\\";
            return CollectionQueries.GetQueryResult("SELECT path || fileName AS path, hash, resourceId FROM file_journal WHERE substr(path, 1, " + below.Length + ")='" + Database.DBUtils.sqliteEscapeString(below) + "'", DB.file_cache, typeof(JournalRow));
        }

        /// <summary>
        /// Records what the server and the disk now agree on; a resource has one row, so an older
        /// row of the same resource elsewhere goes.
        /// </summary>
        internal void recordEntry(string syncPath, string hash, string resourceId, double servertime)
        {
            string parent, name;
            if (!split(syncPath, out parent, out name) || String.IsNullOrEmpty(resourceId)) { return; }
            StandardQueries.executeNonQuery("DELETE FROM file_journal WHERE resourceId=@p0 AND NOT (path=@p1 AND fileName=@p2)", DB.file_cache, resourceId, parent, name);
            StandardQueries.executeNonQuery("INSERT OR REPLACE INTO file_journal(path, fileName, hash, resourceId, servertime) VALUES(@p0, @p1, @p2, @p3, @p4)", DB.file_cache, parent, name, hash ?? "", resourceId, servertime);
        }

        /// <summary>Removes the row and, for a folder, every row below it.</summary>
        internal void removeEntry(string syncPath)
        {
            string parent, name;
            if (!split(syncPath, out parent, out name)) { return; }
            string below = syncPath + "\\";
            StandardQueries.executeNonQuery("DELETE FROM file_journal WHERE (path=@p0 AND fileName=@p1) OR substr(path, 1, @p2)=@p3", DB.file_cache, parent, name, below.Length, below);
        }

        /// <summary>Moves the row and, for a folder, every row below it.</summary>
        internal void moveEntry(string fromSyncPath, string toSyncPath)
        {
            string fromParent, fromName, toParent, toName;
            if (!split(fromSyncPath, out fromParent, out fromName) || !split(toSyncPath, out toParent, out toName)) { return; }
            string from = fromSyncPath + "\\", to = toSyncPath + "\\";
            StandardQueries.executeNonQuery("UPDATE file_journal SET path=@p0 || substr(path, @p1) WHERE substr(path, 1, @p2)=@p3", DB.file_cache, to, from.Length + 1, from.Length, from);
            StandardQueries.executeNonQuery("UPDATE file_journal SET path=@p0, fileName=@p1 WHERE path=@p2 AND fileName=@p3", DB.file_cache, toParent, toName, fromParent, fromName);
        }

        #endregion
    }
}
