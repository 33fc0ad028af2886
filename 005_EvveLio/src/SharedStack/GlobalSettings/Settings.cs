using System;
using System.Collections.Generic;
using RalraRex;
using RalraRex.DatabaseV2;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.Utilities;

namespace SharedStack.GlobalSettings
{
    /// <summary>
    /// The one settings store. Every value lives in the settings table of the local store under
    /// SystemInfo.getResourceDir(), which the service and the windows share, so GetSetting always
    /// reads what either process wrote last. cachedSettings is this process's snapshot of the
    /// table, reloaded by populateCacheFromDB and after each SetValue.
    /// </summary>
    public partial class Settings
    {
        /// <summary>
        /// Stored by name. A value read under two names gives the second name the first one's
        /// value, so both reach one row.
        /// </summary>
        public enum SettingKey
        {
            SyncFolderPath, SyncFolder = SyncFolderPath,
            ComputerSourceID, DeviceId = ComputerSourceID,
            lastBackupDate, LastBackup = lastBackupDate,
            DeviceChannel, SubscriptionPlan, UserID, BackupRootResourceId, SyncRootResourceId, TokenHash,
            SyncRetryDelay, LastSyncSuccessTime, LAST_REPAIR_TOOL_RUN, LAST_LOG_SEND_REQUEST_PROCESSED,
            LAST_REMOTE_BACKUP_START_REQUESTED, backupFrequency, lastSoftwareUpdateDate, batteryDelay,
            backupsUntilUserActivity, httpCommunication, TRIAL_APP_LAUNCH_SENT_FLAG, STARTED_FIRST_BACKUP,
            lastLowSpaceTrayPopupShown, IntervalScheduleInterval, AdvancedSchedule, BackupStartTime,
            // Licence, usage and account values as the server last reported them.
            LicenceID, LicenceExpiry, ResourceLimit, UnlimitedPlan, BackupSpaceUsed, BackupFileCount,
            PoweredBy, Currency, DiscountEligibility, RenewalDiscountEligibilty
        }

        public class SettingValue
        {
            public string value = "";
        }

        /// <summary>
        /// What a key reads until a value is stored: the schedule the settings dialog shows first.
        /// </summary>
        private static readonly Dictionary<SettingKey, string> defaults = new Dictionary<SettingKey, string> { { SettingKey.backupFrequency, "daily" } };

        private static string defaultValue(SettingKey key)
        {
            string value;
            return defaults.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>
        /// A snapshot of the stored values; the licence figures are derived from the stored
        /// licence values when read.
        /// </summary>
        public class CachedSettings
        {
            public string SyncFolderPath = "";
            public string ComputerSourceID = "";
            public string UserID = "";
            public string BackupRootResourceId = "";
            public string SyncRootResourceId = "";
            public string ScheduleType = "";
            public TimeSpan BackupStartTime;
            public DateTime LastBackupTime;
            public DateTime LastLowSpaceTrayPopupShown;
            public bool FirstBackupRun;
            public string SubscriptionType = "";
            public long LicenceID;
            /// <summary>Unix seconds; for a trial, the end of the trial.</summary>
            public string LicenceExpiry = "";
            public bool UnlimitedPlan;
            public long ResourceLimit;
            public long BackupSpaceUsed;
            public long BackupFileCount;
            public string PoweredBy = "";
            public string Currency = "";
            public int DiscountEligibility;
            public int RenewalDiscountEligibilty;
            public double LowBackupSpacePercentageThreshold = 0.1;

            public long ResourceLimitAsBytes
            {
                get { return UnlimitedPlan ? long.MaxValue : ResourceLimit; }
            }

            /// <summary>
            /// Whole days until LicenceExpiry, rounded down, so negative once it has passed; 0
            /// when no expiry is stored.
            /// </summary>
            public int TrialDaysLeft
            {
                get
                {
                    DateTime expiry = licenceExpiryTime();
                    if (expiry == DateTime.MinValue) { return 0; }
                    return (int)Math.Floor((expiry - DateTime.UtcNow).TotalDays);
                }
            }

            public bool IsLowOnBackupSpace()
            {
                if (UnlimitedPlan || ResourceLimit <= 0) { return false; }
                return ResourceLimit - BackupSpaceUsed < ResourceLimit * LowBackupSpacePercentageThreshold;
            }

            internal DateTime licenceExpiryTime()
            {
                long seconds;
                if (!long.TryParse(LicenceExpiry, out seconds) || seconds <= 0) { return DateTime.MinValue; }
                return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
            }
        }

        public static event EventHandler SettingsChaged;
        public static event EventHandler UpgradedFromTrial;
        public static event EventHandler<SpaceIncreasedEventArgs> SpaceIncreased;

        /// <summary>Which program holds this copy: the service or the windows.</summary>
        public static SettingsConsumer settingsConsumer { get; set; }
        public static string appVersion { get; set; }

        private static CachedSettings _cachedSettings;
        public static CachedSettings cachedSettings
        {
            get
            {
                if (_cachedSettings == null)
                    populateCacheFromDB();
                return _cachedSettings ?? new CachedSettings();
            }
        }

        public static bool isTrial
        {
            get { return cachedSettings.SubscriptionType.ToLower().Contains("trial"); }
        }

        public static bool isNotTrialAndLicenseIsExpired
        {
            get
            {
                DateTime expiry = cachedSettings.licenceExpiryTime();
                return !isTrial && expiry != DateTime.MinValue && expiry < DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Returns the key's default ("" for most) when it is unset or the store cannot be read,
        /// never null.
        /// </summary>
        public static SettingValue GetSetting(SettingKey key)
        {
            SettingValue setting = new SettingValue { value = defaultValue(key) };
            try
            {
                object value = StandardQueries.executeScalar("SELECT value FROM settings WHERE name=@p0", DB.settings, key.ToString());
                if (value != null && value != DBNull.Value)
                    setting.value = value.ToString();
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.log);
            }
            return setting;
        }

        public static void SetValue(SettingKey key, string value)
        {
            try
            {
                StandardQueries.executeNonQuery("INSERT OR REPLACE INTO settings(name, value) VALUES(@p0, @p1)", DB.settings, key.ToString(), value ?? "");
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.log);
            }
            populateCacheFromDB();
        }

        private class SettingRow
        {
            public string name = "";
            public string value = "";
        }

        /// <summary>
        /// Reloads cachedSettings from the store; on a read error the old snapshot stays.
        /// </summary>
        public static void populateCacheFromDB()
        {
            try
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (SettingRow row in CollectionQueries.GetQueryResult("SELECT name, value FROM settings", DB.settings, typeof(SettingRow)))
                    values[row.name] = row.value;
                Func<SettingKey, string> get = k => values.ContainsKey(k.ToString()) ? values[k.ToString()] : defaultValue(k);

                CachedSettings cache = new CachedSettings();
                cache.SyncFolderPath = get(SettingKey.SyncFolderPath);
                cache.ComputerSourceID = get(SettingKey.ComputerSourceID);
                cache.UserID = get(SettingKey.UserID);
                cache.BackupRootResourceId = get(SettingKey.BackupRootResourceId);
                cache.SyncRootResourceId = get(SettingKey.SyncRootResourceId);
                cache.ScheduleType = get(SettingKey.backupFrequency);
                TimeSpan.TryParse(get(SettingKey.BackupStartTime), out cache.BackupStartTime);
                DateTime.TryParse(get(SettingKey.lastBackupDate), out cache.LastBackupTime);
                DateTime.TryParse(get(SettingKey.lastLowSpaceTrayPopupShown), out cache.LastLowSpaceTrayPopupShown);
                bool.TryParse(get(SettingKey.STARTED_FIRST_BACKUP), out cache.FirstBackupRun);
                cache.SubscriptionType = get(SettingKey.SubscriptionPlan);
                long.TryParse(get(SettingKey.LicenceID), out cache.LicenceID);
                cache.LicenceExpiry = get(SettingKey.LicenceExpiry);
                bool.TryParse(get(SettingKey.UnlimitedPlan), out cache.UnlimitedPlan);
                long.TryParse(get(SettingKey.ResourceLimit), out cache.ResourceLimit);
                long.TryParse(get(SettingKey.BackupSpaceUsed), out cache.BackupSpaceUsed);
                long.TryParse(get(SettingKey.BackupFileCount), out cache.BackupFileCount);
                cache.PoweredBy = get(SettingKey.PoweredBy);
                cache.Currency = get(SettingKey.Currency);
                int.TryParse(get(SettingKey.DiscountEligibility), out cache.DiscountEligibility);
                int.TryParse(get(SettingKey.RenewalDiscountEligibilty), out cache.RenewalDiscountEligibilty);
                _cachedSettings = cache;
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.log);
            }
        }

        public static void TriggerSettingsChangedEvent()
        {
            EventHandler handler = SettingsChaged;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }
    }
}
