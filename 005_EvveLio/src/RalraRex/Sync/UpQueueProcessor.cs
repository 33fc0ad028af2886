using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvveLio.DataTransfer;
using EvveLio.Request.RequestObjects;
using RalraRex.RemoteData.FileManagement;
using RalraRex.Utilities;

namespace RalraRex.Sync
{
    /// <summary>
    /// Sends the sync folder's local changes to the server on a background thread: folders to
    /// make and rename first, then the upload queue (new files stored, changed ones given a new
    /// version, unchanged ones dropped, a file that only moved to a new name renamed), then the
    /// deletions. Each result is recorded in the journal. An item the server could not be asked
    /// about stays queued for a later pass; one it refused is logged and dropped.
    /// </summary>
    public class UpQueueProcessor : QueueProcessor
    {

        public void startUpQueueProcessor()
        {
            start("UpQueueThread");
        }

        protected override AutoResetEvent queueChanged
        {
            get { return QueueMarshall.upQueueChanged; }
        }

        protected override bool processQueues()
        {
            _queueMarshall = new QueueMarshall(Initiator.Client_Service);
            List<QueueMarshall.Item> actions = _queueMarshall.peek("outgoing_actions", BATCH);
            List<QueueMarshall.Item> uploads = _queueMarshall.peek("upload_queue", BATCH);
            if (actions.Count == 0 && uploads.Count == 0) { return false; }

            bool worked = false;
            _fileManagement = new FileManagement(DataSet.sync);
            _client = new ALTANIXClient(DataSet.sync);
            try
            {
                foreach (QueueMarshall.Item action in actions)
                    if (action.action != ActionType.DELETE)
                        worked |= take("outgoing_actions", action, processAction);
                foreach (QueueMarshall.Item upload in uploads)
                    worked |= take("upload_queue", upload, processUpload);
                foreach (QueueMarshall.Item action in actions)
                    if (action.action == ActionType.DELETE)
                        worked |= take("outgoing_actions", action, processAction);
            }
            finally
            {
                _client.Dispose();
                _fileManagement.Dispose();
            }
            return worked;
        }

        /// <summary>
        /// Runs one item and takes it out of its queue, unless the server could not be asked.
        /// </summary>
        private bool take(string table, QueueMarshall.Item item, Action<QueueMarshall.Item> process)
        {
            if (_stop) { return false; }
            try
            {
                process(item);
            }
            catch (Exception ex) when (ex is System.Net.WebException || ex is EvveLio.Request.GridException || ex is IOException)
            {
                Logger.logMessage("up queue: " + item.actionType + " " + item.path + " left queued", Logger.LogFile.sync);
                Logger.logException(ex, Logger.LogFile.sync);
                return false;
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.sync);
            }
            _queueMarshall.remove(table, item.id);
            return true;
        }

        #region outgoing actions

        private void processAction(QueueMarshall.Item item)
        {
            switch (item.action)
            {
                case ActionType.MAKE_DIR:
                    if (Directory.Exists(item.path))
                        folderResourceId(_fileManagement.toSyncPath(item.path));
                    break;
                case ActionType.RENAME:
                    rename(item);
                    break;
                case ActionType.DELETE:
                    delete(item);
                    break;
            }
        }

        /// <summary>
        /// A resource is removed only while the journal's place for it is gone from disk: a
        /// rename or download since it was queued keeps it.
        /// </summary>
        private void delete(QueueMarshall.Item item)
        {
            string syncPath = _fileManagement.fullPathFromResourceId(item.resourceId);
            if (String.IsNullOrEmpty(syncPath)) { return; }
            string diskPath = _fileManagement.syncPathToFileSystemPath(syncPath);
            if (File.Exists(diskPath) || Directory.Exists(diskPath)) { return; }

            if (item.type == ResourceType.folder)
            {
                FolderRemoveResponseItem result = first(_client.removeFolders(new List<FolderRemoveRequestItem> { new FolderRemoveRequestItem(item.resourceId) }, true));
                if (result.operation_result != OperationResult.not_found && !done(result.operation_result, result.error, "folder remove " + syncPath)) { return; }
            }
            else
            {
                if (movedTo(syncPath)) { return; }
                FileRemoveResponseItem result = first(_client.removeFiles(new List<FileRemoveRequestItem> { new FileRemoveRequestItem(item.resourceId) }, true));
                if (result.operation_result != OperationResult.not_found && !done(result.operation_result, result.error, "file remove " + syncPath)) { return; }
            }
            _fileManagement.removeEntry(syncPath);
            Logger.logMessage("removed " + syncPath + " on the server", Logger.LogFile.sync);
        }

        /// <summary>
        /// A rename within one folder renames the resource; a move to another folder (or a
        /// rename the server refuses) is made there anew and the old one removed.
        /// </summary>
        private void rename(QueueMarshall.Item item)
        {
            string from = _fileManagement.fullPathFromResourceId(item.resourceId);
            string to = _fileManagement.toSyncPath(item.newPath);
            if (to == null) { return; }
            string fromParent, fromName, toParent, toName;
            FileManagement.split(from, out fromParent, out fromName);
            FileManagement.split(to, out toParent, out toName);
            if (!String.IsNullOrEmpty(from) && from != to && fromParent == toParent)
            {
                OperationResult result;
                EvveLio.Request.Error error;
                if (item.type == ResourceType.folder)
                {
                    FolderRenameResponseItem r = first(_client.renameFolders(new List<FolderRenameRequestItem> { new FolderRenameRequestItem(item.resourceId, toName) }));
                    result = r.operation_result; error = r.error;
                }
                else
                {
                    FileRenameResponseItem r = first(_client.renameFiles(new List<FileRenameRequestItem> { new FileRenameRequestItem(item.resourceId, toName) }));
                    result = r.operation_result; error = r.error;
                }
                if (done(result, error, "rename " + from + " to " + to, false))
                {
                    _fileManagement.moveEntry(from, to);
                    Logger.logMessage("renamed " + from + " to " + to + " on the server", Logger.LogFile.sync);
                    return;
                }
            }
            if (item.type == ResourceType.folder)
                _queueMarshall.addOutgoingAction(ResourceType.folder, ActionType.MAKE_DIR, item.newPath, "", "");
            else
                _queueMarshall.addToUploadQueue(item.newPath);
            if (!String.IsNullOrEmpty(from))
                _queueMarshall.addOutgoingAction(item.type, ActionType.DELETE, item.path, "", item.resourceId);
        }

        /// <summary>
        /// A file gone from its place whose data lies in its folder under a name the journal does
        /// not know was renamed there.
        /// </summary>
        private bool movedTo(string syncPath)
        {
            FileManagement.JournalRow row = _fileManagement.getEntry(syncPath);
            string parent, name;
            FileManagement.split(syncPath, out parent, out name);
            string folder = _fileManagement.syncPathToFileSystemPath(parent.TrimEnd('\\'));
            if (row == null || !Directory.Exists(folder)) { return false; }
            foreach (string file in Directory.GetFiles(folder))
            {
                string candidate = _fileManagement.toSyncPath(file);
                if (_fileManagement.getEntry(candidate) != null || FileManager.getMD5FromFile(file, new VSS.StandardFile()) != row.hash) { continue; }
                string newParent, newName;
                FileManagement.split(candidate, out newParent, out newName);
                FileRenameResponseItem result = first(_client.renameFiles(new List<FileRenameRequestItem> { new FileRenameRequestItem(row.resourceId, newName) }));
                if (!done(result.operation_result, result.error, "rename " + syncPath + " to " + candidate, false)) { return false; }
                _fileManagement.moveEntry(syncPath, candidate);
                Logger.logMessage("renamed " + syncPath + " to " + candidate + " on the server", Logger.LogFile.sync);
                return true;
            }
            return false;
        }

        #endregion

        #region uploads

        private void processUpload(QueueMarshall.Item item)
        {
            string path = item.path;
            string syncPath = _fileManagement.toSyncPath(path);
            if (syncPath == null || !File.Exists(path) || DownQueueProcessor.isBeingWritten(path)) { return; }

            string checksum = FileManager.getMD5FromFile(path, new VSS.StandardFile());
            if (checksum.Length != 32) { return; }
            FileManagement.JournalRow row = _fileManagement.getEntry(syncPath);
            if (row != null && row.hash == checksum) { return; }

            string parent, name;
            FileManagement.split(syncPath, out parent, out name);
            if (row == null && renamedFrom(syncPath, checksum)) { return; }

            long size = new FileInfo(path).Length;
            string parentId = folderResourceId(parent.TrimEnd('\\'));
            _client.uploadData(path, checksum);

            if (row != null)
            {
                FileStoreVersionResponseItem version = first(_client.storeVersions(new List<FileStoreVersionRequestItem> { new FileStoreVersionRequestItem(checksum, row.resourceId, false, null, null, null, null, size, checksum, "", null, null) }));
                if (version.operation_result != OperationResult.not_found)
                {
                    if (done(version.operation_result, version.error, "version of " + syncPath))
                        record(syncPath, checksum, row.resourceId, version.servertime, "uploaded a new version of ");
                    return;
                }
            }
            FileStoreResponseItem stored = first(_client.storeFiles(new List<FileStoreItem> { new FileStoreItem(checksum, name, parentId, size, checksum, "", null, path) }));
            if (done(stored.operation_result, stored.error, "store " + syncPath))
                record(syncPath, checksum, stored.resource_id, stored.servertime, "uploaded ");
        }

        private void record(string syncPath, string checksum, string resourceId, double servertime, string what)
        {
            _fileManagement.recordEntry(syncPath, checksum, resourceId, servertime);
            Logger.logMessage(what + syncPath, Logger.LogFile.sync);
        }

        /// <summary>
        /// A new name in a folder whose journal holds a file with the same data that is gone from
        /// disk is that file renamed.
        /// </summary>
        private bool renamedFrom(string syncPath, string checksum)
        {
            string parent, name;
            FileManagement.split(syncPath, out parent, out name);
            foreach (FileManagement.JournalRow old in _fileManagement.getFilesWithHash(parent, checksum))
            {
                if (File.Exists(_fileManagement.syncPathToFileSystemPath(old.path))) { continue; }
                FileRenameResponseItem result = first(_client.renameFiles(new List<FileRenameRequestItem> { new FileRenameRequestItem(old.resourceId, name) }));
                if (!done(result.operation_result, result.error, "rename " + old.path + " to " + syncPath, false)) { return false; }
                _fileManagement.moveEntry(old.path, syncPath);
                Logger.logMessage("renamed " + old.path + " to " + syncPath + " on the server", Logger.LogFile.sync);
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// The server's id of a folder in the sync folder, making it (and the folders above it)
        /// there and in the journal when the journal does not know it.
        /// </summary>
        private string folderResourceId(string syncPath)
        {
            if (syncPath == null) { throw new IOException("not in the sync folder"); }
            FileManagement.JournalRow row = _fileManagement.getEntry(syncPath);
            if (row != null) { return row.resourceId; }
            if (syncPath == FileManagement.SYNC_FOLDER_TOKEN)
            {
                string root = syncRootResourceId(_client);
                _fileManagement.recordEntry(syncPath, "", root, 0);
                return root;
            }

            // Sent with the separator the request names (the platform's).
            string relative = syncPath.Substring(FileManagement.SYNC_FOLDER_TOKEN.Length + 1).Replace('\\', Path.DirectorySeparatorChar);
            folderResourceId(FileManagement.SYNC_FOLDER_TOKEN);
            string id = null;
            foreach (FolderCreateResponseItem made in _client.createFolders(new List<FolderCreateRequestItem> { new FolderCreateRequestItem(relative, new List<SubFolder>()) }, null))
            {
                if (!done(made.operation_result, made.error, "folder create " + made.path)) { continue; }
                string madePath = FileManagement.SYNC_FOLDER_TOKEN + "\\" + made.path.Trim('\\');
                _fileManagement.recordEntry(madePath, "", made.resource_id, 0);
                if (madePath == syncPath)
                    id = made.resource_id;
            }
            if (id == null) { throw new IOException("folder " + syncPath + " was not made on the server"); }
            Logger.logMessage("made folder " + syncPath + " on the server", Logger.LogFile.sync);
            return id;
        }

        /// <summary>
        /// The sync root as the settings hold it, or as the server names it (then kept there).
        /// </summary>
        internal static string syncRootResourceId(ALTANIXClient client)
        {
            if (!String.IsNullOrEmpty(client.rootResourceId)) { return client.rootResourceId; }
            client.rootResourceId = client.execute(new RootResourcesRequest()).sync_root;
            SharedStack.GlobalSettings.Settings.SetValue(SharedStack.GlobalSettings.Settings.SettingKey.SyncRootResourceId, client.rootResourceId);
            return client.rootResourceId;
        }

        /// <summary>The one result of a one-item call; none leaves the item queued.</summary>
        private static T first<T>(List<T> results)
        {
            if (results.Count == 0) { throw new IOException("the server sent no result"); }
            return results[0];
        }

        /// <summary>
        /// success leaves the server as wanted, and so does exists unless it names a clash (a
        /// rename to a name taken); anything else is logged.
        /// </summary>
        private static bool done(OperationResult result, EvveLio.Request.Error error, string what, bool existsIsDone = true)
        {
            if (result == OperationResult.success || (existsIsDone && result == OperationResult.exists)) { return true; }
            Logger.logMessage(what + ": " + result + (error != null ? " " + error.code + " " + error.message : ""), Logger.LogFile.sync);
            return false;
        }
    }
}
