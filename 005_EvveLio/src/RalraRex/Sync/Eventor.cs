using System;
using System.IO;
using EvveLio.Request.RequestObjects;
using RalraRex.Utilities;

namespace RalraRex.Sync
{
    /// <summary>
    /// Watches the sync folder while the service runs and queues what changes in it: new and
    /// changed files for upload, new folders to make on the server, and renames and deletions of
    /// what the journal knows. Changes the down-queue processor makes itself are not queued.
    /// </summary>
    public class Eventor
    {
        private FileSystemWatcher _watcher;
        private QueueMarshall _queueMarshall;
        private RemoteData.FileManagement.FileManagement _fileManagement;

        public void startListening(string syncPath)
        {
            try
            {
                _queueMarshall = new QueueMarshall(Initiator.EVENTOR);
                _fileManagement = new RemoteData.FileManagement.FileManagement(DataSet.sync);

                _watcher = new FileSystemWatcher(syncPath);
                _watcher.IncludeSubdirectories = true;
                _watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.Size;
                _watcher.InternalBufferSize = 64 * 1024;
                _watcher.Created += new FileSystemEventHandler(_watcher_Created);
                _watcher.Changed += new FileSystemEventHandler(_watcher_Changed);
                _watcher.Deleted += new FileSystemEventHandler(_watcher_Deleted);
                _watcher.Renamed += new RenamedEventHandler(_watcher_Renamed);
                _watcher.Error += new ErrorEventHandler(_watcher_Error);
                _watcher.EnableRaisingEvents = true;
                Logger.logMessage("watching " + syncPath, Logger.LogFile.sync);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.sync);
            }
        }

        private void _watcher_Created(object sender, FileSystemEventArgs e)
        {
            try
            {
                queueNew(e.FullPath);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.sync);
            }
        }

        private void _watcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (File.Exists(e.FullPath))
                    _queueMarshall.addToUploadQueue(e.FullPath);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.sync);
            }
        }

        /// <summary>
        /// The journal tells a folder (no hash) from a file; what it does not know was never on
        /// the server.
        /// </summary>
        private void _watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                RemoteData.FileManagement.FileManagement.JournalRow row = _fileManagement.getEntry(_fileManagement.toSyncPath(e.FullPath));
                if (row == null) { return; }
                ResourceType type = String.IsNullOrEmpty(row.hash) ? ResourceType.folder : ResourceType.file;
                _queueMarshall.addOutgoingAction(type, ActionType.DELETE, e.FullPath, "", row.resourceId);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.sync);
            }
        }

        private void _watcher_Renamed(object sender, RenamedEventArgs e)
        {
            try
            {
                RemoteData.FileManagement.FileManagement.JournalRow row = _fileManagement.getEntry(_fileManagement.toSyncPath(e.OldFullPath));
                if (row == null)
                {
                    queueNew(e.FullPath);
                    return;
                }
                ResourceType type = String.IsNullOrEmpty(row.hash) ? ResourceType.folder : ResourceType.file;
                _queueMarshall.addOutgoingAction(type, ActionType.RENAME, e.OldFullPath, e.FullPath, row.resourceId);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.sync);
            }
        }

        /// <summary>
        /// Events were lost (the buffer ran over); the indexer's next scan finds what they said.
        /// </summary>
        private void _watcher_Error(object sender, ErrorEventArgs e)
        {
            Logger.logException(e.GetException(), Logger.LogFile.sync);
        }

        /// <summary>
        /// A folder that appears may already hold files and folders (moved in whole), which no
        /// event of their own announces; and the watch on it starts a moment later, so it is
        /// looked through again a second later.
        /// </summary>
        private void queueNew(string path)
        {
            if (File.Exists(path))
            {
                _queueMarshall.addToUploadQueue(path);
            }
            else if (Directory.Exists(path))
            {
                queueTree(path);
                System.Threading.Tasks.Task.Delay(1000).ContinueWith(t => queueTree(path));
            }
        }

        private void queueTree(string folder)
        {
            try
            {
                if (String.IsNullOrEmpty(_fileManagement.getResourceIdByPath(folder)))
                    _queueMarshall.addOutgoingAction(ResourceType.folder, ActionType.MAKE_DIR, folder, "", "");
                foreach (string f in Directory.GetFiles(folder))
                    _queueMarshall.addToUploadQueue(f);
                foreach (string d in Directory.GetDirectories(folder))
                    queueTree(d);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.sync);
            }
        }
    }
}
