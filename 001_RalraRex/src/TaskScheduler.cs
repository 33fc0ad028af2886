using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using RalraRex.Utilities;
using RalraRex.Scheduling;
using RalraRex.ResourceLimits;

namespace RalraRex
{
    /// <summary>
    /// This class implements a backup task scheduler
    /// </summary>
    public class TaskScheduler
    {
        public delegate void ScheduledBackupDueEvent(EventArgs e);
        public event ScheduledBackupDueEvent ScheduledBackupDue;

        public delegate void SoftwareUpdateDueEvent(EventArgs e);
        public event SoftwareUpdateDueEvent SoftwareUpdateDue;

        public event EventHandler BackupShouldPause;
        public event EventHandler BackupShouldResume;

        System.Timers.Timer _scheduleTimer;
        System.Timers.Timer _pauseResumeTimer;

        public RemoteData.Backup.BackupAsync _backup;
        bool manualPause = false;
        bool timersEnabled = true;
        readonly object timersLock = new object();

        /// <summary>
        /// Whether the scheduler's timers are running
        /// </summary>
        public bool enabled { 
            get {
                if (_scheduleTimer == null)
                    return false;
                return _scheduleTimer.Enabled;
            } 
            set {
                if (_scheduleTimer == null)
                    return;
                lock (timersLock) {
                    timersEnabled = value;
                    _scheduleTimer.Enabled = value;
                    if (_pauseResumeTimer != null) 
                        _pauseResumeTimer.Enabled = value;
                }
            }
        }

        /// <summary>
        /// This is a constructor for a TaskScheduler
        /// </summary>
        /// <param name="backup">The backup whose pausing and resuming is managed</param>
        public TaskScheduler(RemoteData.Backup.BackupAsync backup) 
        {
            this._backup = backup;
            _scheduleTimer = new System.Timers.Timer();
            _scheduleTimer.Interval = 60 * 1000;
            _scheduleTimer.Elapsed += new System.Timers.ElapsedEventHandler(_scheduleTimer_Elapsed);
            _scheduleTimer.Enabled = true;
            _scheduleTimer.Start();
            _pauseResumeTimer = new System.Timers.Timer();
            _pauseResumeTimer.Interval = 3 * 1000;
            _pauseResumeTimer.Elapsed += new System.Timers.ElapsedEventHandler(_pauseResumeTimer_Elapsed);
            _pauseResumeTimer.Enabled = true;
            _pauseResumeTimer.Start();
        }

        void _pauseResumeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) 
        {
            // The timer is stopped while the handler runs so a slow tick cannot overlap the next
            // one; it restarts at the end unless the scheduler was disabled meanwhile, so ticks are
            // spaced three seconds after each handler finishes.
            _pauseResumeTimer.Stop();
            if (_backup != null && 
                !_backup.isPaused && 
                checkBackupPauseDue()) {
                    bool.TryParse((KVStore.GetValue(KVStore.KVKey.manualBackupPause)).ToString(), out manualPause);
                    OnBackupShouldPause();
            }
            // Pause and resume run in the same tick, so a backup paused above can be considered
            // for resume right away if isPaused is already true.
            if (_backup != null && 
                _backup.isPaused && 
                checkBackupShouldResume()) {
                    // A stored manual pause blocks automatic resume; an unparsable value leaves
                    // manualPause false.
                    string manualPauseString = KVStore.GetValue(KVStore.KVKey.manualBackupPause).Value;
                    bool.TryParse(manualPauseString, out manualPause);
                    if (!manualPause) 
                        OnBackupShouldResume();
            }
            lock (timersLock) {
                if (timersEnabled)
                    _pauseResumeTimer.Start();
            }

        }

        /// <summary>
        /// This method fires when the schedule timer started in the constructor elapses
        /// </summary>
        /// <param name="sender">System.Timers.Timer</param>
        /// <param name="e">not used</param>
        void _scheduleTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Only one handler runs at a time; the next check comes a minute after this one
            // finishes.
            _scheduleTimer.Stop();
            // An update due in this tick skips the backup check until the next minute, so both
            // events never fire together.
            if (checkSoftwareUpdateSchedule()) {
                OnSoftwareUpdateDue(new EventArgs());
                lock (timersLock) {
                    if (timersEnabled)
                        _scheduleTimer.Start();
                }
                return;
            }
            if (checkBackupSchedule()) {
                OnScheduledBackupDue(new EventArgs());
            } 
            lock (timersLock) {
                if (timersEnabled)
                    _scheduleTimer.Start();
            }
        }

        bool checkBackupSchedule() 
        {
            if (Settings.isNotTrialAndLicenseIsExpired)
                return false;
            if (Settings.isTrial) {
                if (Settings.cachedSettings.TrialDaysLeft < 0)
                    return false;
                ResourceLimits.ResourceLimits.getBackupStats();
                if (ResourceLimits.ResourceLimits.trialLimitationReached())
                    return false;
            }
            if (Settings.cachedSettings.BackupSpaceUsed >= Settings.cachedSettings.ResourceLimitAsBytes)
                return false;

            string backupFrequency = Settings.GetSetting(Settings.SettingKey.backupFrequency).value.ToLower();
            if (backupFrequency == "manual") 
                return false;

            DateTime lastSystemBackupDate;
            // An unparsable or empty date leaves DateTime.MinValue, whose year is 1, which the
            // next check treats as no backup yet.
            DateTime.TryParse(Settings.GetSetting(Settings.SettingKey.lastBackupDate).value, out lastSystemBackupDate);
            TimeSpan sinceLastBackup = DateTime.Now - lastSystemBackupDate;

            // there's never been a backup so we don't need to schedule -- its expects to be kicked off manually the first time
            if (lastSystemBackupDate.Year == 1) 
                return false;
            // this minimizes the likelyhoods of multiple backups... at least 1 hour.
            if (sinceLastBackup.TotalHours < 1)
                return false;
            // daily backups start once the user's chosen start time of today has passed
            if (backupFrequency == "daily") 
            {
                TimeSpan userStartTime = AdvancedBackupScheduling.getUserStartTime();
                // Built from today's date plus the user's start time, e.g. 02:30 gives today at
                // 02:30; once that has passed, a last backup before it makes one due.
                DateTime userStartTodayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, userStartTime.Hours, userStartTime.Minutes, userStartTime.Seconds);

                // A last backup at 01:00 with a start of 02:30 is due from 02:30 onwards, but a
                // backup at 03:00 keeps it off until tomorrow's start.
                if (lastSystemBackupDate < userStartTodayDate && userStartTodayDate <= DateTime.Now)
                    return true;
            }
            // minimum leeway for another backup, meaning no more than one backup within these time periods
            if (backupFrequency == "hourly" && sinceLastBackup.TotalHours >= 1)
                return true;
            if (backupFrequency == "advanced" && AdvancedBackupScheduling.BackupDue(DateTime.Now))
                return true;

            return false;
        }

        bool checkSoftwareUpdateSchedule() {
            DateTime lastCheckForUpdateDate;
            DateTime.TryParse(Settings.GetSetting(Settings.SettingKey.lastSoftwareUpdateDate).value, out lastCheckForUpdateDate);
            TimeSpan sinceLastCheck = DateTime.Now - lastCheckForUpdateDate;
            // on the first run only the date is recorded, without checking for updates
            if (lastCheckForUpdateDate.Year == 1) {
                Settings.SetValue(Settings.SettingKey.lastSoftwareUpdateDate, DateTime.Now.ToString());
                return false;
            }
            // we only actively check for software updates once every hour
            if (sinceLastCheck.TotalHours >= 1) {
                Settings.SetValue(Settings.SettingKey.lastSoftwareUpdateDate, DateTime.Now.ToString());
                return true;
            }
            return false;
        }

        bool checkBackupPauseDue() {
            bool pauseDue = AdvancedBackupScheduling.BackupShouldPause();

            if (!pauseDue) {
                // perhaps we should pause backups because we're on battery power
                bool pauseWhenOnBattery = false;
                bool.TryParse(Settings.GetSetting(Settings.SettingKey.batteryDelay).value, out pauseWhenOnBattery);
                if (pauseWhenOnBattery && SystemInfo.isRunningOnBattery()) {
                    pauseDue = true;
                }
            }

            // Each later reason is only consulted when no earlier one applies; the first true
            // reason wins.
            if (!pauseDue) {
                // perhaps we should pause backups because the user wants no backups while they aren't using their computer
                bool pauseToImproveResponsiveness = false;
                bool.TryParse(Settings.GetSetting(Settings.SettingKey.backupsUntilUserActivity).value, out pauseToImproveResponsiveness);
                // With this setting on, backups pause whenever the screen saver is not active,
                // treating it as a sign of user presence.
                if (pauseToImproveResponsiveness && !SystemInfo.screenSaverIsActive()) {
                    pauseDue = true;
                }
            }

            return pauseDue;
        }

        bool checkBackupShouldResume() {

            if (manualPause)
                return false;

            BackupShouldResumeResult shouldResume = AdvancedBackupScheduling.BackupShouldResume();
            // When advanced pausing is disabled the schedule never holds a backup back.
            bool backupShouldResume = (shouldResume.shouldResume || !shouldResume.pausingEnabled);

            // however, if user wants to only allow backups while not on battery, cancel that determination
            bool pauseWhenOnBattery = false;
            bool.TryParse(Settings.GetSetting(Settings.SettingKey.batteryDelay).value, out pauseWhenOnBattery);
            // Resuming needs both the schedule and the battery rule to agree; on battery with the
            // setting on, this stays false.
            backupShouldResume = backupShouldResume && (!pauseWhenOnBattery || !SystemInfo.isRunningOnBattery());

            bool backupWhenAway = false;
            bool manualResume = false;
            bool.TryParse(Settings.GetSetting(Settings.SettingKey.backupsUntilUserActivity).value, out backupWhenAway);
            bool.TryParse(KVStore.GetValue(KVStore.KVKey.manualBackupResume).Value, out manualResume);
            // With the away setting on, only a stored manual resume lets the backup continue.
            backupShouldResume = backupShouldResume && (!backupWhenAway || manualResume);

            return backupShouldResume;
        }

        protected virtual void OnScheduledBackupDue(EventArgs e) {
            if (ScheduledBackupDue != null) 
                ScheduledBackupDue(e);
        }

        protected virtual void OnSoftwareUpdateDue(EventArgs e) {
            if (SoftwareUpdateDue != null) {
                Logger.logMessage("Task scheduler fired a software update", Logger.LogFile.log);
                SoftwareUpdateDue(e);
            }
        }
        protected virtual void OnBackupShouldPause() {
            if (BackupShouldPause != null)
                BackupShouldPause(this, new EventArgs());
        }

        protected virtual void OnBackupShouldResume() {
            if (BackupShouldResume != null)
                BackupShouldResume(this, new EventArgs());
        }
    }
}
