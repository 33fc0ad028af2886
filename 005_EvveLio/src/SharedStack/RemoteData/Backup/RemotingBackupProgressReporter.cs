using System;
using RalraRex.InterApp.InterAppDataClasses;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.Utilities;
using SharedStack.InterApp.Remoting.RemotedObjects;

namespace SharedStack.RemoteData.Backup
{
    /// <summary>
    /// Where a backup reports to the windows: the remoted progress object they read, and the
    /// state and notifications of the service's command object. Without the service's servers
    /// (commands is null) the state and notifications go nowhere.
    /// </summary>
    public class RemotingBackupProgressReporter
    {
        private RemoteBackupProgress _progress = new RemoteBackupProgress();

        internal RemoteBackupProgress progress
        {
            get { return _progress; }
            set { _progress = value ?? new RemoteBackupProgress(); }
        }

        internal void start(int totalFiles, long totalBytes)
        {
            _progress.filesComplete = 0;
            _progress.bytesComplete = 0;
            _progress.currentFileName = "";
            _progress.totalFiles = totalFiles;
            _progress.totalBytes = totalBytes;
        }

        internal void fileStarted(string path)
        {
            _progress.currentFileName = path;
        }

        internal void bytesSent(long bytes)
        {
            _progress.bytesComplete += bytes;
        }

        /// <summary>
        /// A file is done: sent, found on the server already, or given up; bytes it did not report
        /// as sent are counted now.
        /// </summary>
        internal void fileDone(long unreportedBytes)
        {
            _progress.bytesComplete += unreportedBytes;
            _progress.filesComplete++;
        }

        /// <summary>
        /// A backup that ends after the service has said STOPPED leaves it so.
        /// </summary>
        internal void setState(RemoteCommands.BackupState state)
        {
            RemoteCommands commands = SingleInstanceServers.commands;
            if (commands == null || commands.backupState == state)
                return;
            if (state == RemoteCommands.BackupState.IDLE && commands.backupState == RemoteCommands.BackupState.STOPPED)
                return;
            commands.backupState = state;
        }

        internal void backupComplete()
        {
            notify(c => c.BackupComplete.raise(c, new BackupCompleteArgs()));
        }

        internal void fileTooLarge(string path)
        {
            FileTooLargeEventArgs e = new FileTooLargeEventArgs();
            e.filePath = path;
            notify(c => c.FileTooLarge.raise(c, e));
        }

        internal void spaceIncreased()
        {
            notify(c => c.SpaceIncreased.raise(c, new SpaceIncreasedEventArgs()));
        }

        internal void licenseError()
        {
            notify(c => c.signalLicenseError());
        }

        private void notify(Action<RemoteCommands> raise)
        {
            try
            {
                RemoteCommands commands = SingleInstanceServers.commands;
                if (commands != null)
                    raise(commands);
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }
        }
    }
}
