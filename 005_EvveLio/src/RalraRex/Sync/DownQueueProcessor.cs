using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvveLio.DataTransfer;
using EvveLio.Request.RequestObjects;
using MPCBClient.Utilities;
using RalraRex.RemoteData.FileManagement;
using RalraRex.Utilities;

namespace RalraRex.Sync
{
    /// <summary>
    /// Brings the server's changes into the sync folder on a background thread: the incoming
    /// actions first (folders made, renamed and deleted), then the download queue (new and changed
    /// files, and files the server renamed or moved). The journal is written before the disk is
    /// touched, and the files being written are marked, so that the watcher and the indexer do
    /// not send them back. A local file that changed since the journal saw it is never
    /// overwritten or deleted. After a pass that applied everything, LastSyncSuccessTime moves on
    /// to the newest change applied.
    /// </summary>
    public class DownQueueProcessor : QueueProcessor
    {
        private static readonly HashSet<string> _beingWritten = new HashSet<string>();

        private double _newestApplied;
        private bool _passFailed;

        public void startDownQueueProcessor()
        {
            start("DownQueueThread");
        }

        protected override AutoResetEvent queueChanged
        {
            get { return QueueMarshall.downQueueChanged; }
        }

        /// <summary>
        /// Whether a download is writing the path (or its temporary file) now.
        /// </summary>
        internal static bool isBeingWritten(string path)
        {
            lock (_beingWritten)
                return path != null && _beingWritten.Contains(key(path));
        }

        private static string key(string path)
        {
            return path.Replace('\\', '/').TrimEnd('/');
        }

        private static void markWriting(string path, bool writing)
        {
            lock (_beingWritten)
            {
                foreach (string p in new string[] { path, path + ".TMP", path + ".conflict" })
                {
                    if (writing)
                        _beingWritten.Add(key(p));
                    else
                        _beingWritten.Remove(key(p));
                }
            }
        }

        protected override bool processQueues()
        {
            _queueMarshall = new QueueMarshall(Initiator.Client_Service);
            List<QueueMarshall.Item> actions = _queueMarshall.peek("incoming_actions", BATCH);
            List<QueueMarshall.Item> downloads = _queueMarshall.peek("download_queue", BATCH);
            if (actions.Count == 0 && downloads.Count == 0) { return false; }

            bool worked = false;
            _fileManagement = new FileManagement(DataSet.sync);
            _client = new ALTANIXClient(DataSet.sync);
            try
            {
                foreach (QueueMarshall.Item action in actions)
                    worked |= take("incoming_actions", action, processAction);
                foreach (QueueMarshall.Item download in downloads)
                    worked |= take("download_queue", download, processDownload);
            }
            finally
            {
                _client.Dispose();
                _fileManagement.Dispose();
            }

            if (_queueMarshall.peek("incoming_actions", 1).Count == 0 && _queueMarshall.peek("download_queue", 1).Count == 0)
            {
                if (!_passFailed)
                    recordSyncSuccess();
                _passFailed = false;
            }
            return worked;
        }

        private bool take(string table, QueueMarshall.Item item, Action<QueueMarshall.Item> process)
        {
            if (_stop) { return false; }
            try
            {
                process(item);
                _newestApplied = Math.Max(_newestApplied, item.microtime);
            }
            catch (Exception ex) when (ex is System.Net.WebException || ex is EvveLio.Request.GridException)
            {
                Logger.logMessage("down queue: " + item.actionType + " " + item.name + " left queued", Logger.LogFile.sync);
                Logger.logException(ex, Logger.LogFile.sync);
                return false;
            }
            catch (Exception ex)
            {
                _passFailed = true;
                Logger.logException(ex, Logger.LogFile.sync);
            }
            _queueMarshall.remove(table, item.id);
            return true;
        }

        private void recordSyncSuccess()
        {
            double last;
            double.TryParse(SharedStack.GlobalSettings.Settings.GetSetting(SharedStack.GlobalSettings.Settings.SettingKey.LastSyncSuccessTime).value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out last);
            if (_newestApplied > last)
                SharedStack.GlobalSettings.Settings.SetValue(SharedStack.GlobalSettings.Settings.SettingKey.LastSyncSuccessTime, _newestApplied.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The journal path of an item's parent folder, or null when it is not in the sync folder
        /// here (yet).
        /// </summary>
        private string parentSyncPath(QueueMarshall.Item item)
        {
            string parent = _fileManagement.fullPathFromResourceId(item.parentResourceId);
            if (!String.IsNullOrEmpty(parent)) { return parent; }
            if (item.parentResourceId != UpQueueProcessor.syncRootResourceId(_client)) { return null; }
            _fileManagement.recordEntry(FileManagement.SYNC_FOLDER_TOKEN, "", item.parentResourceId, 0);
            return FileManagement.SYNC_FOLDER_TOKEN;
        }

        private static string md5(string path)
        {
            return File.Exists(path) ? FileManager.getMD5FromFile(path, new VSS.StandardFile()) : "";
        }

        #region incoming actions

        private void processAction(QueueMarshall.Item item)
        {
            if (item.action == ActionType.RENAME)
            {
                renameFolder(item);
                return;
            }
            string syncPath = _fileManagement.fullPathFromResourceId(item.resourceId);
            if (item.action == ActionType.MAKE_DIR)
            {
                string parent = parentSyncPath(item);
                if (parent == null) { throw new IOException("no folder here for " + item.name + " (" + item.parentResourceId + ")"); }
                string target = parent + "\\" + StringUtil.cleanIllegalFileChars(item.name);
                // Known elsewhere (the rename before it moves it), or known here but gone: deleted
                // here, which the up queue sends.
                if (syncPath != "" && (syncPath != target || !Directory.Exists(_fileManagement.syncPathToFileSystemPath(target)))) { return; }
                _fileManagement.recordEntry(target, "", item.resourceId, item.microtime);
                string disk = _fileManagement.syncPathToFileSystemPath(target);
                if (Directory.Exists(disk)) { return; }
                Directory.CreateDirectory(disk);
                Logger.logMessage("made folder " + target, Logger.LogFile.sync);
            }
            else if (item.action == ActionType.DELETE && syncPath != "")
            {
                if (item.type == ResourceType.folder)
                    deleteFolder(syncPath);
                else
                    deleteFile(syncPath);
            }
        }

        /// <summary>
        /// Moves the folder from sourcePath to destinationPath; without a source (a folder new
        /// here) there is nothing to move.
        /// </summary>
        private void renameFolder(QueueMarshall.Item item)
        {
            string from = _fileManagement.toSyncPath(item.sourcePath);
            string to = _fileManagement.toSyncPath(item.destinationPath);
            if (from == null || to == null || from == to) { return; }
            string fromDisk = _fileManagement.syncPathToFileSystemPath(from), toDisk = _fileManagement.syncPathToFileSystemPath(to);
            _fileManagement.moveEntry(from, to);
            if (Directory.Exists(fromDisk) && !Directory.Exists(toDisk))
            {
                markWriting(fromDisk, true);
                markWriting(toDisk, true);
                try
                {
                    Directory.Move(fromDisk, toDisk);
                }
                finally
                {
                    markWriting(fromDisk, false);
                    markWriting(toDisk, false);
                }
            }
            Logger.logMessage("renamed folder " + from + " to " + to, Logger.LogFile.sync);
        }

        private void deleteFile(string syncPath)
        {
            string disk = _fileManagement.syncPathToFileSystemPath(syncPath);
            FileManagement.JournalRow row = _fileManagement.getEntry(syncPath);
            _fileManagement.removeEntry(syncPath);
            if (row != null && md5(disk) == row.hash)
            {
                File.Delete(disk);
                Logger.logMessage("deleted " + syncPath, Logger.LogFile.sync);
            }
        }

        /// <summary>
        /// Deletes the folder's files that are as the journal knows them, then the folders left
        /// empty; anything else stays, to be sent to the server again.
        /// </summary>
        private void deleteFolder(string syncPath)
        {
            string disk = _fileManagement.syncPathToFileSystemPath(syncPath);
            Dictionary<string, string> known = new Dictionary<string, string>();
            foreach (FileManagement.JournalRow row in _fileManagement.getRowsBelow(syncPath))
                known[_fileManagement.toSyncPath(row.path)] = row.hash;
            _fileManagement.removeEntry(syncPath);
            if (!Directory.Exists(disk)) { return; }

            foreach (string file in Directory.GetFiles(disk, "*", SearchOption.AllDirectories))
            {
                string hash;
                if (known.TryGetValue(_fileManagement.toSyncPath(file), out hash) && hash.Length > 0 && md5(file) == hash)
                    File.Delete(file);
            }
            List<string> folders = new List<string>(Directory.GetDirectories(disk, "*", SearchOption.AllDirectories));
            folders.Sort((a, b) => b.Length.CompareTo(a.Length));
            folders.Add(disk);
            foreach (string folder in folders)
            {
                if (Directory.GetFileSystemEntries(folder).Length == 0)
                    Directory.Delete(folder);
            }
            Logger.logMessage("deleted folder " + syncPath, Logger.LogFile.sync);
        }

        #endregion

        #region downloads

        /// <summary>
        /// A file the journal knows elsewhere, still there and unchanged, was renamed or moved on
        /// the server and is moved here; a file already holding the server's data is only
        /// recorded; otherwise the data is downloaded.
        /// </summary>
        private void processDownload(QueueMarshall.Item item)
        {
            string parent = parentSyncPath(item);
            if (parent == null) { throw new IOException("no folder here for " + item.name + " (" + item.parentResourceId + ")"); }
            string target = parent + "\\" + StringUtil.cleanIllegalFileChars(item.name);
            string disk = _fileManagement.syncPathToFileSystemPath(target);
            string old = _fileManagement.fullPathFromResourceId(item.resourceId);

            markWriting(disk, true);
            try
            {
                if (old != "" && old != target && !File.Exists(disk))
                {
                    string oldDisk = _fileManagement.syncPathToFileSystemPath(old);
                    FileManagement.JournalRow oldRow = _fileManagement.getEntry(old);
                    if (oldRow != null && md5(oldDisk) == oldRow.hash)
                    {
                        markWriting(oldDisk, true);
                        try
                        {
                            _fileManagement.moveEntry(old, target);
                            File.Move(oldDisk, disk);
                        }
                        finally
                        {
                            markWriting(oldDisk, false);
                        }
                        Logger.logMessage("moved " + old + " to " + target, Logger.LogFile.sync);
                    }
                }

                string local = md5(disk);
                if (local == item.checksum)
                {
                    _fileManagement.recordEntry(target, local, item.resourceId, item.microtime);
                    return;
                }
                FileManagement.JournalRow row = _fileManagement.getEntry(target);
                if (local != "" && (row == null || row.hash != local))
                {
                    Logger.logMessage("kept the local change of " + target + " over the server's", Logger.LogFile.sync);
                    return;
                }
                if (local == "" && row != null && row.hash == item.checksum)
                {
                    Logger.logMessage(target + " was deleted here; the up queue removes it", Logger.LogFile.sync);
                    return;
                }

                if (!_client.downloadResource(item.resourceId, disk, item.checksum))
                    throw new IOException("download of " + target + " failed");
                _fileManagement.recordEntry(target, md5(disk), item.resourceId, item.microtime);
                Logger.logMessage("downloaded " + target, Logger.LogFile.sync);
            }
            finally
            {
                markWriting(disk, false);
            }
        }

        #endregion
    }
}
