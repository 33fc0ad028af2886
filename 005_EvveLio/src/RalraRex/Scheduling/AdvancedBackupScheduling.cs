using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalraRex.Utilities;

namespace RalraRex.Scheduling
{
    public class BackupShouldResumeResult
    {
        public bool shouldResume;
        public bool pausingEnabled;
    }

    /// <summary>
    /// The "advanced" schedule and the scheduled pause. The AdvancedSchedule setting is JSON:
    /// {"days":[1,2,3,4,5],"start":"08:00","end":"20:00","pause":{"enabled":true,"days":[1,2,3,4,5],"start":"09:00","end":"17:00"}}
    /// where days are DayOfWeek numbers (0 = Sunday), start and end are times of day, an end at or
    /// before the start runs past midnight and an equal start and end cover the whole day. Backups
    /// fall due inside the window from its start on, every IntervalScheduleInterval hours (whole
    /// hours, at least 1).
    /// </summary>
    public static class AdvancedBackupScheduling
    {
        private class Window
        {
            public List<int> days = new List<int>();
            public string start = "";
            public string end = "";
        }

        private class PauseWindow : Window
        {
            public bool enabled;
        }

        private class Schedule : Window
        {
            public PauseWindow pause;
        }

        /// <summary>
        /// The time of day of the daily backup (the BackupStartTime setting); midnight when unset.
        /// </summary>
        public static TimeSpan getUserStartTime()
        {
            TimeSpan start;
            if (!TimeSpan.TryParse(Settings.GetSetting(Settings.SettingKey.BackupStartTime).value, out start))
                return TimeSpan.Zero;
            return start;
        }

        /// <summary>
        /// True when now is inside a backup window and a backup time of that window has come
        /// since the last backup.
        /// </summary>
        public static bool BackupDue(DateTime now)
        {
            Schedule schedule = readSchedule(Settings.GetSetting(Settings.SettingKey.AdvancedSchedule).value);
            if (schedule == null)
                return false;
            TimeSpan interval = readInterval(Settings.GetSetting(Settings.SettingKey.IntervalScheduleInterval).value);
            DateTime lastBackup;
            DateTime.TryParse(Settings.GetSetting(Settings.SettingKey.lastBackupDate).value, out lastBackup);
            foreach (KeyValuePair<DateTime, DateTime> window in windows(schedule, now))
            {
                if (window.Key <= now && now < window.Value)
                {
                    DateTime slot = window.Key.AddTicks((now - window.Key).Ticks / interval.Ticks * interval.Ticks);
                    if (lastBackup < slot)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first backup time of the advanced schedule after from (or at it, when includeFrom);
        /// DateTime.MaxValue (year 9999) when nothing is scheduled.
        /// </summary>
        public static DateTime nextBackupDue(DateTime from, string intervalScheduleInterval, string advancedSchedule, bool includeFrom)
        {
            DateTime next = DateTime.MaxValue;
            Schedule schedule = readSchedule(advancedSchedule);
            if (schedule == null)
                return next;
            TimeSpan interval = readInterval(intervalScheduleInterval);
            foreach (KeyValuePair<DateTime, DateTime> window in windows(schedule, from))
            {
                for (DateTime slot = window.Key; slot < window.Value && slot < next; slot = slot.Add(interval))
                {
                    if (slot > from || (includeFrom && slot == from))
                    {
                        next = slot;
                        break;
                    }
                }
            }
            return next;
        }

        /// <summary>
        /// True when scheduled pausing is on and now is inside its window.
        /// </summary>
        public static bool BackupShouldPause()
        {
            Schedule schedule = readSchedule(Settings.GetSetting(Settings.SettingKey.AdvancedSchedule).value);
            return schedule != null && schedule.pause != null && schedule.pause.enabled && inside(schedule.pause, DateTime.Now);
        }

        /// <summary>
        /// shouldResume: now is outside the scheduled pause window; pausingEnabled: scheduled
        /// pausing is on.
        /// </summary>
        public static BackupShouldResumeResult BackupShouldResume()
        {
            Schedule schedule = readSchedule(Settings.GetSetting(Settings.SettingKey.AdvancedSchedule).value);
            BackupShouldResumeResult result = new BackupShouldResumeResult();
            result.pausingEnabled = schedule != null && schedule.pause != null && schedule.pause.enabled;
            result.shouldResume = !result.pausingEnabled || !inside(schedule.pause, DateTime.Now);
            return result;
        }

        private static Schedule readSchedule(string json)
        {
            if (String.IsNullOrEmpty(json))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<Schedule>(json);
            }
            catch (Exception e)
            {
                Logger.logMessage("unreadable advanced schedule: " + json, Logger.LogFile.service);
                Logger.logException(e, Logger.LogFile.service);
                return null;
            }
        }

        private static TimeSpan readInterval(string hours)
        {
            int h;
            if (!int.TryParse(hours, out h) || h < 1)
                h = 1;
            return TimeSpan.FromHours(h);
        }

        private static bool inside(Window window, DateTime now)
        {
            foreach (KeyValuePair<DateTime, DateTime> w in windows(window, now))
            {
                if (w.Key <= now && now < w.Value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The window's occurrences (start, end) that begin from the day before at's date to a
        /// week after it, in order.
        /// </summary>
        private static IEnumerable<KeyValuePair<DateTime, DateTime>> windows(Window window, DateTime at)
        {
            TimeSpan start, end;
            if (window.days == null || !TimeSpan.TryParse(window.start, out start) || !TimeSpan.TryParse(window.end, out end))
                yield break;
            for (DateTime day = at.Date.AddDays(-1); day <= at.Date.AddDays(7); day = day.AddDays(1))
            {
                if (!window.days.Contains((int)day.DayOfWeek))
                    continue;
                DateTime from = day.Add(start);
                DateTime to = end > start ? day.Add(end) : day.AddDays(1).Add(end);
                yield return new KeyValuePair<DateTime, DateTime>(from, to);
            }
        }
    }
}
