using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvveLio.DataTransfer;
using EvveLio.Request;
using EvveLio.Request.RequestObjects;
using RalraRex.Components;
using RalraRex.DatabaseV2;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.Models;
using RalraRex.Utilities;
using SharedStack.InterApp.Remoting.RemotedObjects;
using SharedStack.RemoteData.Backup;

namespace RalraRex.RemoteData.Backup
{
    public enum RunBackupReturnCode { STARTED, ALREADY_RUNNING, NO_SUBSCRIPTION }

    /// <summary>
    /// One backup pass on its own thread: the selected files (StatePersistence) that are new or
    /// changed since the backup journal last saw them are checked with the server by MD5,
    /// uploaded when the server lacks their data, and stored in their folders. Progress goes to
    /// the reporter; the state goes to the server and, through the reporter, to the windows.
    /// </summary>
    public class BackupAsync
    {
        private readonly RemotingBackupProgressReporter _reporter;
        private readonly ManualResetEvent _resumed = new ManualResetEvent(true);
        private readonly object _lock = new object();
        private readonly VSS.IFileAccessor _fileAccessor = new VSS.StandardFile();
        private Thread _thread;
        private volatile bool _stopping;
        private volatile Uploader _uploader;
        // What a pass backs up: the stored selection, or the files and folders it was handed.
        private FileBrowserStatePersistence _selection;

        private class QueuedFile
        {
            public string path;
            public long size;
            public long modified;
            public BackupJournal.Entry known;
        }

        public BackupAsync(RemotingBackupProgressReporter reporter, RemoteBackupProgress progress)
        {
            _reporter = reporter ?? new RemotingBackupProgressReporter();
            _reporter.progress = progress;
        }

        public bool isPaused
        {
            get { return !_resumed.WaitOne(0); }
        }

        public bool isRunning()
        {
            Thread thread = _thread;
            return thread != null && thread.IsAlive;
        }

        /// <summary>
        /// Starts a pass and returns at once: NO_SUBSCRIPTION when the licence has expired, the
        /// trial is over or has reached its file limit; ALREADY_RUNNING when a pass runs.
        /// scheduled only names the backup's type to the server.
        /// </summary>
        public RunBackupReturnCode runBackup(bool scheduled)
        {
            lock (_lock)
            {
                if (isRunning())
                    return RunBackupReturnCode.ALREADY_RUNNING;
                ResourceLimits.ResourceLimits.getBackupStats();
                if (Settings.isNotTrialAndLicenseIsExpired || (Settings.isTrial && (Settings.cachedSettings.TrialDaysLeft < 0 || ResourceLimits.ResourceLimits.trialLimitationReached())))
                {
                    Logger.logMessage("backup not started: the licence does not allow it", Logger.LogFile.service);
                    return RunBackupReturnCode.NO_SUBSCRIPTION;
                }
                _stopping = false;
                _thread = new Thread(() => backup(scheduled));
                _thread.Name = "BackupThread";
                _thread.IsBackground = true;
                _thread.Priority = PerformanceMonitor.backupThreadPriority;
                _reporter.setState(isPaused ? RemoteCommands.BackupState.PAUSED : RemoteCommands.BackupState.RUNNING);
                _thread.Start();
                return RunBackupReturnCode.STARTED;
            }
        }

        /// <summary>
        /// A manual pass over the given files and folders (folders with everything under them)
        /// instead of the stored selection, as a drop on the window starts it.
        /// </summary>
        public RunBackupReturnCode runBackup(string[] paths)
        {
            FileBrowserStatePersistence dropped = new FileBrowserStatePersistence();
            foreach (string path in paths)
            {
                if (Directory.Exists(path))
                    dropped.setDirCheckState(path, true);
                else
                    dropped.setFileCheckState(path, true);
            }
            _selection = dropped;
            return runBackup(false);
        }

        /// <summary>
        /// Holds the pass at its next file; does nothing when no pass runs.
        /// </summary>
        public void pauseBackup()
        {
            if (!isRunning())
                return;
            _resumed.Reset();
            _reporter.setState(RemoteCommands.BackupState.PAUSED);
            Logger.logMessage("backup paused", Logger.LogFile.service);
        }

        public void resumeBackup()
        {
            if (!isRunning())
                return;
            _resumed.Set();
            _reporter.setState(RemoteCommands.BackupState.RUNNING);
            Logger.logMessage("backup resumed", Logger.LogFile.service);
        }

        /// <summary>
        /// Ends the pass at the next file (an upload under way is broken off) and waits up to 30 s
        /// for it; does nothing when no pass runs.
        /// </summary>
        public void stopBackup()
        {
            Thread thread = _thread;
            if (thread == null || !thread.IsAlive)
                return;
            Logger.logMessage("stopping backup...", Logger.LogFile.service);
            _stopping = true;
            Uploader uploader = _uploader;
            if (uploader != null)
                uploader.Dispose();
            _resumed.Set();
            thread.Join(30000);
        }

        /// <summary>
        /// Waits while paused; false when the pass is to stop.
        /// </summary>
        private bool carryOn()
        {
            _resumed.WaitOne();
            return !_stopping;
        }

        private void backup(bool scheduled)
        {
            BackupType type = scheduled ? BackupType.scheduled : BackupType.manual;
            BackupStatus endState = BackupStatus.completed;
            ALTANIXClient client = null;
            string backupId = null;
            bool trialLimitReached = false;
            long addedFiles = 0, changedFiles = 0;
            Logger.logMessage("backup starting", Logger.LogFile.service);
            try
            {
                if (!carryOn())
                    return;
                // The licence as the server has it now.
                EventHandler<SpaceIncreasedEventArgs> spaceIncreased = (sender, e) => _reporter.spaceIncreased();
                Settings.SpaceIncreased += spaceIncreased;
                try
                {
                    Settings.Import(Settings.ImportFlags.All);
                }
                finally
                {
                    Settings.SpaceIncreased -= spaceIncreased;
                }
                client = new ALTANIXClient(DataSet.backup);
                DeviceLicenceResponse licence = client.getDeviceLicence();
                Settings.trialFileLimit = licence.trial_file_limit;
                long sizeLimit = client.getAccountLicence().upload_size_limit;
                if (licence.expired || Settings.isNotTrialAndLicenseIsExpired || (Settings.isTrial && Settings.cachedSettings.TrialDaysLeft < 0))
                {
                    Logger.logMessage("backup stopped: the licence does not allow it", Logger.LogFile.service);
                    _reporter.licenseError();
                    endState = BackupStatus.stopped;
                    return;
                }

                Dictionary<string, BackupJournal.Entry> journal = BackupJournal.load();
                List<QueuedFile> queue = scan(_selection ?? StatePersistence.getStatePersistence(), journal);
                if (_stopping)
                    return;
                _reporter.start(queue.Count, queue.Sum(f => f.size));
                Logger.logMessage("backup found " + queue.Count + " new or changed files", Logger.LogFile.service);

                if (queue.Count > 0 && KVStore.GetValue(KVStore.KVKey.RiskFilesSent).Value != true.ToString())
                    client.sendRiskFiles(queue.Select(f => new BackupQueueItem { filePath = f.path, size = f.size }).ToArray());

                backupId = client.getBackupId(type);
                client.initiateBackup(backupId, type);
                client.setBackupState(backupId, BackupStatus.started, 0, "", 0, 0, 0, 0);

                long stored = journal.Count;
                bool trial = Settings.isTrial;
                foreach (QueuedFile file in queue)
                {
                    if (!carryOn())
                        break;
                    _reporter.fileStarted(file.path);
                    long sent = 0;
                    try
                    {
                        if (sizeLimit > 0 && file.size > sizeLimit)
                        {
                            Logger.logMessage("file too large to back up: " + file.path, Logger.LogFile.service);
                            _reporter.fileTooLarge(file.path);
                            continue;
                        }
                        string md5 = FileManager.getMD5FromFile(file.path, _fileAccessor);
                        if (md5.Length == 0)
                        {
                            Logger.logMessage("file could not be read: " + file.path, Logger.LogFile.service);
                            continue;
                        }
                        BackupJournal.Entry entry = new BackupJournal.Entry { path = file.path, size = file.size, modified = file.modified, checksum = md5 };
                        if (file.known != null && file.known.checksum == md5)
                        {
                            // Touched but unchanged: only the journal learns its new time.
                            entry.resourceId = file.known.resourceId;
                            BackupJournal.put(entry);
                            continue;
                        }
                        if (file.known == null && trial && Settings.trialFileLimit > 0 && stored >= Settings.trialFileLimit)
                        {
                            trialLimitReached = true;
                            break;
                        }

                        string parent = client.PathUtils.getFolderResourceId(client, Path.GetDirectoryName(file.path), backupId);
                        if (String.IsNullOrEmpty(parent))
                            throw new IOException("no server folder for " + Path.GetDirectoryName(file.path));

                        FileDataCheckResponseItem check = client.checkData(new List<string> { md5 }).First();
                        if (!check.found)
                        {
                            UploadRequest upload = UploadRequest.fromDataCheckItem(check);
                            upload.Checksum = md5;
                            upload.PauseHandle = _resumed;
                            using (Stream data = _fileAccessor.getFileStream(file.path))
                            {
                                _uploader = new Uploader(upload);
                                _uploader.upload((sender, e) => { sent += e.incrementTransferred; _reporter.bytesSent(e.incrementTransferred); }, data);
                            }
                            _uploader = null;
                            if (_stopping)
                                break;
                            UploadCompleteGoogleResponseItem done = client.completeUploads(new List<UploadCompleteGoogleRequestItem> { new UploadCompleteGoogleRequestItem(md5, upload.Bucket, file.size, md5, false, upload.UploadKey) }).FirstOrDefault();
                            if (done == null || done.operation_result != OperationResult.success)
                                throw new IOException("upload of " + file.path + " was not completed" + (done != null && done.error != null ? ": " + done.error.message : ""));
                        }

                        FileStoreResponseItem result = client.storeFiles(new List<FileStoreItem> { new FileStoreItem(Guid.NewGuid().ToString("N"), Path.GetFileName(file.path), parent, file.size, md5, "", backupId, file.path) }).First();
                        if (result.operation_result != OperationResult.success)
                        {
                            if (result.error != null && result.error.code == 402)
                            {
                                trialLimitReached = true;
                                break;
                            }
                            throw new IOException("file/store refused " + file.path + ": " + (result.error != null ? result.error.message : result.operation_result.ToString()));
                        }
                        entry.resourceId = result.resource_id;
                        BackupJournal.put(entry);
                        if (file.known == null)
                        {
                            addedFiles++;
                            stored++;
                        }
                        else
                        {
                            changedFiles++;
                        }
                    }
                    catch (Exception e)
                    {
                        if (_stopping)
                            break;
                        Logger.logMessage("backup of " + file.path + " failed", Logger.LogFile.service);
                        Logger.logException(e, Logger.LogFile.service);
                    }
                    finally
                    {
                        _uploader = null;
                        _reporter.fileDone(Math.Max(0, file.size - sent));
                    }
                }
                if (_stopping || trialLimitReached)
                    endState = BackupStatus.stopped;
            }
            catch (Exception e)
            {
                endState = BackupStatus.failed;
                Logger.logMessage("backup failed", Logger.LogFile.service);
                Logger.logException(e, Logger.LogFile.service);
            }
            finally
            {
                if (_stopping)
                    endState = BackupStatus.stopped;
                finish(client, backupId, endState, trialLimitReached, addedFiles, changedFiles);
            }
        }

        private void finish(ALTANIXClient client, string backupId, BackupStatus endState, bool trialLimitReached, long addedFiles, long changedFiles)
        {
            try
            {
                if (client != null && backupId != null)
                {
                    RemoteBackupProgress progress = _reporter.progress;
                    int percent = progress.totalFiles == 0 ? 100 : progress.filesComplete * 100 / progress.totalFiles;
                    client.setBackupState(backupId, endState, percent, trialLimitReached ? "trial file limit reached" : "", addedFiles, client.PathUtils.foldersCreated, changedFiles, 0);
                }
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }
            try
            {
                if (client != null)
                    client.Dispose();
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }
            Settings.SetValue(Settings.SettingKey.lastBackupDate, DateTime.Now.ToString());
            Logger.logMessage("backup ended " + endState + ": " + addedFiles + " files added, " + changedFiles + " changed" + (trialLimitReached ? ", trial file limit reached" : ""), Logger.LogFile.service);
            if (trialLimitReached)
                _reporter.licenseError();
            if (endState == BackupStatus.completed)
                _reporter.backupComplete();
            _reporter.setState(RemoteCommands.BackupState.IDLE);
        }

        /// <summary>
        /// The selected files that are new or whose size or modification time differ from the
        /// journal's.
        /// </summary>
        private List<QueuedFile> scan(FileBrowserStatePersistence selection, Dictionary<string, BackupJournal.Entry> journal)
        {
            List<QueuedFile> queue = new List<QueuedFile>();
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            List<string> roots = selection.includeFolders.Concat(selection.includeFiles.Select(f => FileBrowserStatePersistence.parent(f))).Where(r => r != null).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            foreach (string root in roots.Where(r => !roots.Any(other => FileBrowserStatePersistence.isUnder(r, other))))
                scanFolder(root, selection, journal, queue, seen);
            return queue;
        }

        private void scanFolder(string folder, FileBrowserStatePersistence selection, Dictionary<string, BackupJournal.Entry> journal, List<QueuedFile> queue, HashSet<string> seen)
        {
            if (!carryOn())
                return;
            try
            {
                DirectoryInfo dir = new DirectoryInfo(folder);
                if (!dir.Exists)
                    return;
                foreach (FileInfo file in dir.GetFiles())
                {
                    if (!selection.getFileCheckState(file.FullName) || !seen.Add(file.FullName))
                        continue;
                    BackupJournal.Entry known;
                    journal.TryGetValue(file.FullName, out known);
                    long modified = file.LastWriteTimeUtc.Ticks;
                    if (known != null && known.size == file.Length && known.modified == modified)
                        continue;
                    queue.Add(new QueuedFile { path = file.FullName, size = file.Length, modified = modified, known = known });
                }
                foreach (DirectoryInfo sub in dir.GetDirectories())
                {
                    if ((sub.Attributes & FileAttributes.ReparsePoint) == 0 && selection.getDirCheckState(sub.FullName) != CheckState.Unchecked)
                        scanFolder(sub.FullName, selection, journal, queue, seen);
                }
            }
            catch (Exception e)
            {
                Logger.logMessage("backup could not read folder " + folder, Logger.LogFile.service);
                Logger.logException(e, Logger.LogFile.service);
            }
        }
    }
}
