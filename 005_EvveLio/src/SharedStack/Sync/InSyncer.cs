/*
 * Pulls server-side changes for the sync data set and turns them into incoming queue work. sync
 * checks the license, then updateFromServerData fetches a change log and FilterToCurrentState
 * reduces it. The fetch is a full snapshot on the first pass in the process or when forced, and
 * otherwise the changes since the last success time. generateQueueData keeps only folders and
 * files that differ from the local disk and journal, then queues make, rename, delete and download
 * actions, folders before files. The static fields carry state across the short-lived instances
 * created for each pass.
 */
using System;
using EvveLio.DataTransfer;
using System.Collections.Generic;
using System.IO;
using EvveLio.Request.RequestObjects;
using RalraRex;
using MPCBClient.Utilities;
using RalraRex.Sync;
using RalraRex.RemoteData.FileManagement;

namespace SharedStack.Sync
{
	public class InSyncer : SharedStack.Sync.IInSyncer
	{
		#region Members
		private ALTANIXClient _client;
		private FileManagement _fileManagement;
		private QueueMarshall _queueMarshal;
        private VSS.IFileAccessor fileAccessor;
        /// <summary>
        /// Static so it outlives the per-pass instances; only the first pass in the process, or a
        /// forced one, takes a snapshot.
        /// </summary>
        private static bool firstLoadDone = false;
        /// <summary>
        /// Assigned from a client only while it is still empty; once it holds a value, every later
        /// instance keeps it.
        /// </summary>
        private static String _syncRootResource;
        public int nextRetry;
		#endregion

        public InSyncer()
		{
			nextRetry = 2;
			_fileManagement = new FileManagement(EvveLio.Request.RequestObjects.DataSet.sync);
			_queueMarshal = new QueueMarshall(Initiator.INSYNC);
			
            _client = new ALTANIXClient(EvveLio.Request.RequestObjects.DataSet.sync);
            _client.deviceId = GlobalSettings.Settings.GetSetting(GlobalSettings.Settings.SettingKey.ComputerSourceID).value;
			
            if(String.IsNullOrEmpty(_syncRootResource))
                _syncRootResource = _client.rootResourceId;
            
            fileAccessor = new VSS.StandardFile();			
		}

        public void sync(bool forceWalkThrough=false)
        {
            // On a failed license check no server call is made, and SyncRetryDelay becomes 30000
            // so the timer waits 30 s before the next attempt.
            if (!RalraRex.ResourceLimits.ResourceLimits.syncLicenseCheck())
            {
                GlobalSettings.Settings.SetValue(GlobalSettings.Settings.SettingKey.SyncRetryDelay, "30000");
                return;
            }
            
            updateFromServerData(forceWalkThrough);
        }

        #region updateFromServerData

        private void updateFromServerData(bool forceWalkThrough)
        {
            double lastSyncSuccessTime = 0;
            // A missing or unparseable setting leaves 0, so the change log is requested from time
            // 0.
            double.TryParse(GlobalSettings.Settings.GetSetting(GlobalSettings.Settings.SettingKey.LastSyncSuccessTime).value, out lastSyncSuccessTime);
            ChangeLog syncChangeLog = new ChangeLog();
            if (!firstLoadDone ||forceWalkThrough)
            {
                syncChangeLog = _client.getSyncFolderChangeLogSnapshot();
                // Set only after the snapshot call returns; if that call throws, the flag stays
                // false and the next pass asks for a snapshot again.
                firstLoadDone = true;
            }
            else
            {
                syncChangeLog = _client.getSyncChangeLog(lastSyncSuccessTime);
            }
            
            syncChangeLog.FilterToCurrentState();
            generateQueueData(syncChangeLog);
        }
        #endregion
        
        #region dotNetFileFolderChangeLogMerge
        /// <summary>
        /// All folder actions are queued before any file action, so a file's download enters the
        /// queue after the MAKE_DIR or RENAME entries for the folders it lands in.
        /// </summary>
        private void generateQueueData(ChangeLog changeLog)
        {
            List<ChangeLogItem> changedFolders = extractChangedFolders(changeLog.getByResourceType(ResourceType.folder));
            
            int i = 0;
            for (i = 0; i < changedFolders.Count; i++)
            {
                handleFolderChanged(changedFolders[i]);
            }
            
            List<ChangeLogItem> changedFiles = extractChangedFiles(changeLog.getByResourceType(ResourceType.file));
            
            int j = 0;
            for (j = 0; j < changedFiles.Count; j++)
            {
                EvveLio.Request.RequestObjects.ResourceStatus state = changedFiles[j].current_state;
                // Active files go to the download queue with size, name, checksum and microtime,
                // and deleted files become incoming DELETE actions; initiated, unknown and
                // uploading items queue nothing.
                switch (state)
                {
                    case ResourceStatus.initiated:
                        break;
                    case ResourceStatus.active:
                        System.Threading.Thread.Sleep(2);
                        _queueMarshal.addToDownloadQueue(changedFiles[j].resource_id, changedFiles[j].parent_resource, changedFiles[j].file_size, changedFiles[j].resource_name, changedFiles[j].checksum, changedFiles[j].microtime);
                        break;
                    case ResourceStatus.deleted:
                        System.Threading.Thread.Sleep(2);
                        _queueMarshal.addIncomingAction(changedFiles[j].resource_id, changedFiles[j].parent_resource, changedFiles[j].resource_name, ResourceType.file, ActionType.DELETE, changedFiles[j].microtime, changedFiles[j].file_size, changedFiles[j].checksum, "", "");
                        break;
                    case ResourceStatus.unknown:
                        break;
                    case ResourceStatus.uploading:
                        break;
                }
            }

            changedFolders.Clear();
            changedFolders = null;
            changedFiles.Clear();
            changedFiles = null;
        }

        private List<ChangeLogItem> extractChangedFolders(List<ChangeLogItem> folders)
        {
            List<ChangeLogItem> changedFolders = new List<ChangeLogItem>();

            foreach (ChangeLogItem folder in folders)
            {
                // A folder delete is skipped when the journal has a servertime at or after the
                // delete's time for that resource, so an older delete does not remove a newer
                // local folder; a newer one is handed on, whether or not the folder is still here.
                if (folder.current_state == ResourceStatus.deleted)
                {
                    // Counts journal rows for this resource whose servertime is at or after the
                    // delete's microtime. The id is escaped, and a null id is compared as an empty
                    // string.
                    int foundDeletes = RalraRex.DatabaseV2.StandardQueries.executeScalarInt ( 
                        RalraRex.DatabaseV2.QF.select ( "file_journal", "servertime", "resourceId='" + RalraRex.Database.DBUtils.sqliteEscapeString(folder.resource_id ?? "") + "' AND servertime>=" + folder.microtime, "" ) 
                    , RalraRex.DatabaseV2.DB.file_cache  );
                    if (foundDeletes != 0) { continue; }
                    changedFolders.Add(folder);
                    continue;
                }

                // Non-deleted folders are kept when the id is unknown locally, or when it is known
                // but no directory exists at the parent's path plus the name.
                if (!_fileManagement.resourceIdExists(folder.resource_id))
                {
                    //if folder does not exist locally
                    changedFolders.Add(folder);
                }
                else
                {
                    string syncFilePath = _fileManagement.fullPathFromResourceId(folder.parent_resource);
                    syncFilePath = _fileManagement.syncPathToFileSystemPath(syncFilePath);
                    // TrimEnd keeps a double backslash out: a parent mapped to C:\Sync\Docs\ with
                    // name Reports gives C:\Sync\Docs\Reports.
                    syncFilePath = syncFilePath.TrimEnd('\\') + @"\" + folder.resource_name;

                    if (!Directory.Exists(syncFilePath))
                    {
                        //if folder does not exist locally
                        changedFolders.Add(folder);
                    }
                }
            }
            return changedFolders;
        }

        /// <summary>
        /// Applies the folder presence tests to files with File.Exists, then a hash test for files
        /// that do exist.
        /// </summary>
        private List<ChangeLogItem> extractChangedFiles(List<ChangeLogItem> files)
        {
            List<ChangeLogItem> changedFiles = new List<ChangeLogItem>();

            foreach (ChangeLogItem file in files)
            {
                if (!_fileManagement.resourceIdExists(file.resource_id))
                {
                    //if file does not exist locally
                    changedFiles.Add(file);
                }
                else
                {
                    string syncFilePath = _fileManagement.fullPathFromResourceId(file.parent_resource);
                    syncFilePath = _fileManagement.syncPathToFileSystemPath(syncFilePath);
                    syncFilePath = syncFilePath.TrimEnd('\\') + "\\" + file.resource_name;


                    if (!File.Exists(syncFilePath))
                    {
                        //if file does not exist locally
                        changedFiles.Add(file);
                    }
                    else
                    {
                        //we need to compare MD5's
                        string localMd5 = FileManager.getMD5FromFile(syncFilePath, fileAccessor);
                        // Counts journal rows for the resource whose hash differs from the local
                        // MD5. The file is kept only when that count is 0, and skipped when any
                        // such row exists.
                        if (RalraRex.DatabaseV2.StandardQueries.countOnly(
                            RalraRex.DatabaseV2.QF.select("file_journal", "*",
                            "resourceId='" + RalraRex.Database.DBUtils.sqliteEscapeString(file.resource_id ?? "") + "' AND hash!='" + localMd5 + "'", "")
                        , RalraRex.DatabaseV2.DB.file_cache) == 0)
                        {//mismatch

                            changedFiles.Add(file);
                        }
                    }
                }
            }
            return changedFiles;
        }

        /// <summary>
        /// Maps one file item to a queue action the same way the file switch in generateQueueData
        /// does; other states queue nothing.
        /// </summary>
        private void handleFileChanged(ChangeLogItem changedFile)
        {

            switch (changedFile.current_state)
            {
                case ResourceStatus.active:

                    System.Threading.Thread.Sleep(2);
                    _queueMarshal.addToDownloadQueue(changedFile.resource_id, changedFile.parent_resource, changedFile.file_size, changedFile.resource_name, changedFile.checksum, changedFile.microtime);
                    break;
                case ResourceStatus.deleted:

                    System.Threading.Thread.Sleep(2);
                    _queueMarshal.addIncomingAction(changedFile.resource_id, changedFile.parent_resource, changedFile.resource_name, ResourceType.file, ActionType.DELETE, changedFile.microtime, changedFile.file_size, changedFile.checksum, "", "");
                    break;
            }
        }

        /// <summary>
        /// initiated and active both queue any needed rename ahead of the MAKE_DIR; deleted queues
        /// a DELETE, unknown only checks for a rename, and uploading does nothing.
        /// </summary>
        private void handleFolderChanged(ChangeLogItem changedFolder)
        {
            switch (changedFolder.current_state)
            {
                case ResourceStatus.initiated:
                    handleFolderRename(changedFolder);

                    System.Threading.Thread.Sleep(2);
                    _queueMarshal.addIncomingAction(changedFolder.resource_id, changedFolder.parent_resource, changedFolder.resource_name, ResourceType.folder, ActionType.MAKE_DIR, changedFolder.microtime, 0, "", "", "");
                    break;
                case ResourceStatus.active:
                    handleFolderRename(changedFolder);

                    System.Threading.Thread.Sleep(2);
                    _queueMarshal.addIncomingAction(changedFolder.resource_id, changedFolder.parent_resource, changedFolder.resource_name, ResourceType.folder, ActionType.MAKE_DIR, changedFolder.microtime, 0, "", "", "");
                    break;
                case ResourceStatus.deleted:

                    System.Threading.Thread.Sleep(2);
                    _queueMarshal.addIncomingAction(changedFolder.resource_id, changedFolder.parent_resource, changedFolder.resource_name, ResourceType.folder, ActionType.DELETE, changedFolder.microtime, 0, "", "", "");
                    break;
                case ResourceStatus.unknown:
                    //folder might have been renamed, very rare
                    handleFolderRename(changedFolder);
                    break;
                case ResourceStatus.uploading:
                    break;
            }
        }

        /// <summary>
        /// Looks up the journal paths of the folder and its parent. If neither is known, nothing is
        /// queued. If only the parent is known, it queues a RENAME with no source and the computed
        /// destination. Otherwise the RENAME runs from the folder's current path to the parent path
        /// plus the cleaned name.
        /// </summary>
        private void handleFolderRename(ChangeLogItem changedFolder)
        {
            string parentSyncFilePath = _fileManagement.fullPathFromResourceId(changedFolder.parent_resource);
            String syncFilePath = _fileManagement.fullPathFromResourceId(changedFolder.resource_id);

            if (String.IsNullOrEmpty(parentSyncFilePath) && String.IsNullOrEmpty(syncFilePath)) { return; }
            if (String.IsNullOrEmpty(syncFilePath))
            {
                string parentFileSystemPath = _fileManagement.syncPathToFileSystemPath(parentSyncFilePath.TrimEnd('\\'));
                string fileSystemPath = StringUtil.cleanIllegalPathChars(parentFileSystemPath + @"\" + StringUtil.cleanIllegalFileChars(changedFolder.resource_name),false);
                // The destination must resolve to a direct child of the parent path; a name that
                // lands anywhere else queues nothing.
                if (!isDirectChild(parentFileSystemPath, fileSystemPath)) { return; }
                _queueMarshal.addIncomingAction(changedFolder.resource_id, changedFolder.parent_resource, changedFolder.resource_name, ResourceType.folder, ActionType.RENAME, changedFolder.microtime, 0, "", "", fileSystemPath);
            }
            else
            {
                string parentFileSystemPath = _fileManagement.syncPathToFileSystemPath(parentSyncFilePath).TrimEnd('\\');
                string filePathDestination = StringUtil.cleanIllegalPathChars(parentFileSystemPath + @"\" + StringUtil.cleanIllegalFileChars(changedFolder.resource_name), false);
                if (!isDirectChild(parentFileSystemPath, filePathDestination)) { return; }
                string filePathSource = StringUtil.cleanIllegalPathChars(_fileManagement.syncPathToFileSystemPath(syncFilePath), false);

                System.Threading.Thread.Sleep(2);
                _queueMarshal.addIncomingAction(changedFolder.resource_id, changedFolder.parent_resource, changedFolder.resource_name, ResourceType.folder, ActionType.RENAME, changedFolder.microtime, 0, "", filePathSource, filePathDestination);
            }
        }

        /// <summary>
        /// GetFullPath resolves relative segments: parent C:\Sync\A and child C:\Sync\A\..\B give
        /// directory C:\Sync, which does not match, so the result is false. The compare ignores
        /// case and trailing backslashes; a root child (null directory) or any path exception also
        /// gives false.
        /// </summary>
        private static bool isDirectChild(string parentPath, string childPath)
        {
            try
            {
                string parent = Path.GetFullPath(parentPath).TrimEnd('\\');
                string directory = Path.GetDirectoryName(Path.GetFullPath(childPath));
                return directory != null && String.Equals(directory.TrimEnd('\\'), parent, StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        #endregion
        
        #region Dispose
        /// <summary>
        /// Each Dispose is wrapped on its own, so a failure in the first still lets the client be
        /// disposed; _queueMarshal is only set to null here.
        /// </summary>
        public void Dispose()
        {
            if (_fileManagement != null)
            {
                try
                {
                    _fileManagement.Dispose();
                }
                catch (System.Exception)
                { }
            }
            if (_client != null)
            {
                try
                {
                    _client.Dispose();
                }
                catch (System.Exception)
                { }
            }
            _queueMarshal = null;
        }
        #endregion

    }
}
