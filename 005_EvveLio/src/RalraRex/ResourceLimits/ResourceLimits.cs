using System;
using RalraRex.RemoteData.Backup;
using RalraRex.Utilities;

namespace RalraRex.ResourceLimits
{
    /// <summary>
    /// Local totals of what this device has backed up.
    /// </summary>
    [Serializable]
    public class BackupQuickStat
    {
        public long fileCount;
        public long totalSize;

        public BackupQuickStat(long fileCount, long totalSize)
        {
            this.fileCount = fileCount;
            this.totalSize = totalSize;
        }
    }

    /// <summary>
    /// What the licence allows, from the licence values in the settings (as the server last
    /// reported them) and the local backup totals.
    /// </summary>
    public static class ResourceLimits
    {
        private static BackupQuickStat _lastStats = new BackupQuickStat(0, 0);

        /// <summary>
        /// True when the licence may use the sync folder: it has not expired, and a trial has days
        /// left.
        /// </summary>
        public static bool syncLicenseCheck()
        {
            if (Settings.isNotTrialAndLicenseIsExpired)
                return false;
            if (Settings.isTrial && Settings.cachedSettings.TrialDaysLeft < 0)
                return false;
            return true;
        }

        /// <summary>
        /// The files this device has backed up and their total size, from the local backup
        /// journal; also what trialLimitationReached then compares.
        /// </summary>
        public static BackupQuickStat getBackupStats()
        {
            try
            {
                _lastStats = BackupJournal.stats();
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }
            return _lastStats;
        }

        /// <summary>
        /// True when a trial has backed up as many files as its licence allows, by the totals the
        /// last getBackupStats read.
        /// </summary>
        public static bool trialLimitationReached()
        {
            long limit = Settings.trialFileLimit;
            return Settings.isTrial && limit > 0 && _lastStats.fileCount >= limit;
        }
    }
}
