using EvveLio.Request.RequestObjects;

namespace EvveLio
{
    /// <summary>
    /// The backup's calls: its bookkeeping on the server and the licence it runs under. Its folders
    /// and files go through the calls in Client.Sync.cs.
    /// </summary>
    public partial class Client
    {
        public string getBackupId(BackupType type)
        {
            return execute(new BackupIDRequest(type)).backup_id;
        }

        public InitiateBackupResponse initiateBackup(string backupId, BackupType type)
        {
            return execute(new InitiateBackupRequest(backupId, type));
        }

        public void setBackupState(string backupId, BackupStatus state, int percent, string comment, long addedFiles, long addedFolders, long changedFiles, long changedFolders)
        {
            execute(new SetBackupStateRequest(backupId, state, percent, comment, addedFiles, addedFolders, changedFiles, changedFolders));
        }

        /// <summary>
        /// The licence of this device, with a trial's file limit.
        /// </summary>
        public DeviceLicenceResponse getDeviceLicence()
        {
            return execute(new DeviceLicenceRequest());
        }

        /// <summary>
        /// The account's licence, with its upload size limit.
        /// </summary>
        public AccountLicenceResponse getAccountLicence()
        {
            return execute(new AccountLicenceRequest());
        }
    }
}
