using System.Threading;
using RalraRex;
using RalraRex.Utilities;

namespace SharedStack.RemoteData.Backup
{
    /// <summary>
    /// The performance preferences a backup honours. The windows change them in the settings and
    /// then tell the service, which calls refreshPreferences.
    /// </summary>
    public static class PerformanceMonitor
    {
        private static ThreadPriority _backupThreadPriority = readPriority();

        /// <summary>
        /// The priority of the backup thread: lowest while the user wants backups kept out of the
        /// way of their work (backupsUntilUserActivity), below normal otherwise.
        /// </summary>
        internal static ThreadPriority backupThreadPriority
        {
            get { return _backupThreadPriority; }
        }

        /// <summary>
        /// Re-reads the preferences, and this process's settings snapshot, which the windows'
        /// changes do not reach otherwise.
        /// </summary>
        public static void refreshPreferences()
        {
            Settings.populateCacheFromDB();
            _backupThreadPriority = readPriority();
            Logger.logMessage("performance preferences refreshed: backup thread priority " + _backupThreadPriority, Logger.LogFile.service);
        }

        private static ThreadPriority readPriority()
        {
            bool responsive = false;
            bool.TryParse(Settings.GetSetting(Settings.SettingKey.backupsUntilUserActivity).value, out responsive);
            return responsive ? ThreadPriority.Lowest : ThreadPriority.BelowNormal;
        }
    }
}
