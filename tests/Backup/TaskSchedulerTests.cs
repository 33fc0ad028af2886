using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;
using BackupAsync = global::RalraRex.RemoteData.Backup.BackupAsync;
using DataSet = global::EvveLio.Request.RequestObjects.DataSet;
using FileBrowserStatePersistence = global::RalraRex.Components.FileBrowserStatePersistence;
using KVStore = global::RalraRex.Utilities.KVStore;
using RunBackupReturnCode = global::RalraRex.RemoteData.Backup.RunBackupReturnCode;
using SingleInstanceServers = global::RalraRex.InterApp.Remoting.ClientServer.SingleInstanceServers;
using StatePersistence = global::RalraRex.DatabaseV2.StatePersistence;
using RemotingBackupProgressReporter = global::SharedStack.RemoteData.Backup.RemotingBackupProgressReporter;
using Scheduler = global::RalraRex.TaskScheduler;
using SettingKey = global::RalraRex.Settings.SettingKey;

namespace RalraRex.Tests.Backup
{
    /// <summary>
    /// The service's TaskScheduler (RalraRex.exe) with its real timers: the schedule is checked
    /// 60 s after a scheduler starts, pausing and resuming every 3 s. The settings are set as the windows and the server would leave them; the trial's file
    /// limit comes from a backup against the stand-in that reaches it.
    /// </summary>
    public class TaskSchedulerTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "scheduler-" + Guid.NewGuid().ToString("N"));
        private readonly string credentials = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "api.cred");
        private readonly List<Scheduler> schedulers = new List<Scheduler>();

        public TaskSchedulerTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            File.Delete(credentials);
        }

        public void Dispose()
        {
            stop(schedulers);
            File.Delete(credentials);
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Stops the schedulers' timers and lets a tick under way finish.
        /// </summary>
        private static void stop(IEnumerable<Scheduler> these)
        {
            foreach (Scheduler s in these)
                s.enabled = false;
            Thread.Sleep(300);
        }

        private static void set(SettingKey key, object value)
        {
            Settings.SetValue(key, value.ToString());
        }

        /// <summary>
        /// Leaves the setting unstored, as a fresh install has it.
        /// </summary>
        private static void unset(SettingKey key)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(global::RalraRex.Utilities.SystemInfo.getResourceDir(), "settings.db")))
            using (SqliteCommand command = new SqliteCommand("DELETE FROM settings WHERE name=@name", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@name", key.ToString());
                command.ExecuteNonQuery();
            }
        }

        private static string unixTime(DateTime t)
        {
            return new DateTimeOffset(t).ToUnixTimeSeconds().ToString();
        }

        /// <summary>
        /// A paid plan with room to spare, backed up hourly, last two hours ago.
        /// </summary>
        private static void paidHourly()
        {
            set(SettingKey.SubscriptionPlan, "standard");
            set(SettingKey.LicenceExpiry, unixTime(DateTime.Now.AddDays(30)));
            set(SettingKey.UnlimitedPlan, false);
            set(SettingKey.ResourceLimit, 1000000000);
            set(SettingKey.BackupSpaceUsed, 0);
            set(SettingKey.backupFrequency, "hourly");
            set(SettingKey.lastBackupDate, DateTime.Now.AddHours(-2));
            set(SettingKey.BackupStartTime, "");
            set(SettingKey.AdvancedSchedule, "");
            set(SettingKey.IntervalScheduleInterval, "");
        }

        /// <summary>
        /// A trial with a two-file limit backs up two of its three files and signals it; then no
        /// backup starts by hand or by the schedule.
        /// </summary>
        private static void backUpToTheTrialLimit()
        {
            using (StorageStandIn server = new StorageStandIn("--trial-files", "2"))
            {
                new ALTANIXClient(DataSet.backup).signup("Cy", "cy@example.com", "pw", "Cy's PC", "ident-cy", 3, "", "");
                string folder = Path.Combine(Path.GetTempPath(), "scheduler-files-" + Guid.NewGuid().ToString("N"));
                try
                {
                    Directory.CreateDirectory(folder);
                    foreach (string name in new[] { "a.txt", "b.txt", "c.txt" })
                        File.WriteAllText(Path.Combine(folder, name), name);
                    FileBrowserStatePersistence selection = new FileBrowserStatePersistence();
                    selection.setDirCheckState(folder, true);
                    StatePersistence.setStatePersistence(selection);

                    int licenseErrors = 0;
                    BackupTests.startServers();
                    try
                    {
                        SingleInstanceServers.commands.LicenseError.addHandler((s, e) => Interlocked.Increment(ref licenseErrors));
                        BackupAsync backup = new BackupAsync(new RemotingBackupProgressReporter(), SingleInstanceServers.backupProgress);
                        Assert.Equal(RunBackupReturnCode.STARTED, backup.runBackup(false));
                        Stopwatch clock = Stopwatch.StartNew();
                        while (backup.isRunning() && clock.Elapsed.TotalSeconds < 60)
                            Thread.Sleep(50);
                    }
                    finally
                    {
                        SingleInstanceServers.stopAllServers();
                    }

                    JObject state = server.state();
                    Assert.Equal(2, state["resources"].Children<JProperty>().Count(p => (string)p.Value["dataset"] == "backup" && !(bool)p.Value["folder"]));
                    JToken stopped = state["backups"].Children<JProperty>().Single().Value;
                    Assert.Equal("stopped", (string)stopped["state"]);
                    Assert.Equal(2, (long)stopped["added_files"]);
                    Assert.Equal(1, licenseErrors);
                    Assert.True(Settings.isTrial);
                    Assert.Equal(RunBackupReturnCode.NO_SUBSCRIPTION, new BackupAsync(new RemotingBackupProgressReporter(), SingleInstanceServers.backupProgress).runBackup(false));
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// For each rule, a running backup and a paused one, each under its own scheduler and
        /// handled as the service handles them; how each rule leaves them.
        /// </summary>
        private List<string> pauseAndResumeRules()
        {
            var phases = new List<Tuple<string, Action, bool, bool>>
            {
                // name, settings, a running backup ends paused, a paused backup ends paused
                Tuple.Create<string, Action, bool, bool>("scheduled pause window", () => set(SettingKey.AdvancedSchedule, "{\"pause\":{\"enabled\":true,\"days\":[0,1,2,3,4,5,6],\"start\":\"00:00\",\"end\":\"00:00\"}}"), true, true),
                Tuple.Create<string, Action, bool, bool>("pause while the user is active", () => set(SettingKey.backupsUntilUserActivity, true), true, true),
                Tuple.Create<string, Action, bool, bool>("user active, resumed by hand", () => { set(SettingKey.backupsUntilUserActivity, true); KVStore.SetValue(KVStore.KVKey.manualBackupResume, "True"); }, false, false),
                Tuple.Create<string, Action, bool, bool>("paused by hand", () => KVStore.SetValue(KVStore.KVKey.manualBackupPause, "True"), false, true),
                Tuple.Create<string, Action, bool, bool>("pause on battery, on mains", () => set(SettingKey.batteryDelay, true), false, false),
            };
            List<string> failures = new List<string>();
            List<BackupAsync> backups = new List<BackupAsync>();
            // Pause and resume act on a pass under way: against a stalled server, the passes stay so.
            using (StorageStandIn server = new StorageStandIn())
            {
                server.hold(true);
                paidHourly();
                foreach (var phase in phases)
                {
                    set(SettingKey.AdvancedSchedule, "");
                    set(SettingKey.backupsUntilUserActivity, false);
                    set(SettingKey.batteryDelay, false);
                    KVStore.SetValue(KVStore.KVKey.manualBackupPause, "False");
                    KVStore.SetValue(KVStore.KVKey.manualBackupResume, "False");
                    phase.Item2();

                    List<Scheduler> phaseSchedulers = new List<Scheduler>();
                    BackupAsync running = new BackupAsync(new RemotingBackupProgressReporter(), null);
                    BackupAsync paused = new BackupAsync(new RemotingBackupProgressReporter(), null);
                    running.runBackup(false);
                    paused.runBackup(false);
                    paused.pauseBackup();
                    backups.Add(running);
                    backups.Add(paused);
                    foreach (BackupAsync backup in new[] { running, paused })
                    {
                        // As the service handles them.
                        Scheduler scheduler = new Scheduler(backup);
                        scheduler.BackupShouldPause += (s, e) => { if (!backup.isPaused) backup.pauseBackup(); };
                        scheduler.BackupShouldResume += (s, e) => { if (backup.isPaused) backup.resumeBackup(); };
                        schedulers.Add(scheduler);
                        phaseSchedulers.Add(scheduler);
                    }
                    Thread.Sleep(3600);
                    stop(phaseSchedulers);
                    if (running.isPaused != phase.Item3 || paused.isPaused != phase.Item4)
                        failures.Add(phase.Item1 + ": running backup paused " + running.isPaused + ", paused backup paused " + paused.isPaused);
                }
                server.hold(false);
            }
            foreach (BackupAsync backup in backups)
                backup.stopBackup();
            return failures;
        }

        /// <summary>
        /// The schedule's rules: thirteen schedulers started 1.5 s apart, each checking its case 60 s
        /// later; the pause and resume rules run in that minute.
        /// </summary>
        [Fact]
        public void TrialLimitStopsTheBackupAndTheSchedulerKeepsItsRules()
        {
            backUpToTheTrialLimit();

            var cases = new List<Tuple<string, bool, Action>>
            {
                Tuple.Create<string, bool, Action>("hourly, last backup 2 h ago", true, () => { }),
                Tuple.Create<string, bool, Action>("hourly, last backup 30 min ago", false, () => set(SettingKey.lastBackupDate, DateTime.Now.AddMinutes(-30))),
                Tuple.Create<string, bool, Action>("never backed up", false, () => set(SettingKey.lastBackupDate, "")),
                Tuple.Create<string, bool, Action>("manual", false, () => set(SettingKey.backupFrequency, "manual")),
                Tuple.Create<string, bool, Action>("daily, start time passed since the last backup", true, () => { set(SettingKey.backupFrequency, "daily"); set(SettingKey.BackupStartTime, "00:00:00"); set(SettingKey.lastBackupDate, DateTime.Now.AddHours(-25)); }),
                Tuple.Create<string, bool, Action>("daily, start time later today", false, () => { set(SettingKey.backupFrequency, "daily"); set(SettingKey.BackupStartTime, "23:59:59"); }),
                Tuple.Create<string, bool, Action>("no schedule chosen (daily), start time passed since the last backup", true, () => { unset(SettingKey.backupFrequency); set(SettingKey.BackupStartTime, "00:00:00"); set(SettingKey.lastBackupDate, DateTime.Now.AddHours(-25)); }),
                Tuple.Create<string, bool, Action>("advanced, inside the window", true, () => { set(SettingKey.backupFrequency, "advanced"); set(SettingKey.AdvancedSchedule, "{\"days\":[0,1,2,3,4,5,6],\"start\":\"00:00\",\"end\":\"00:00\"}"); set(SettingKey.IntervalScheduleInterval, 1); }),
                Tuple.Create<string, bool, Action>("advanced, on no day", false, () => { set(SettingKey.backupFrequency, "advanced"); set(SettingKey.AdvancedSchedule, "{\"days\":[],\"start\":\"00:00\",\"end\":\"00:00\"}"); }),
                Tuple.Create<string, bool, Action>("trial days over", false, () => { set(SettingKey.SubscriptionPlan, "trial"); set(SettingKey.LicenceExpiry, unixTime(DateTime.Now.AddDays(-2))); }),
                Tuple.Create<string, bool, Action>("trial file limit reached", false, () => set(SettingKey.SubscriptionPlan, "trial")),
                Tuple.Create<string, bool, Action>("licence expired", false, () => set(SettingKey.LicenceExpiry, unixTime(DateTime.Now.AddDays(-2)))),
                Tuple.Create<string, bool, Action>("space used up", false, () => set(SettingKey.BackupSpaceUsed, 1000000000)),
            };
            set(SettingKey.lastSoftwareUpdateDate, DateTime.Now);

            // Scheduler i starts 1.5 s after scheduler i-1 and checks the schedule 60 s later;
            // its case is set 1 s before that.
            const double gap = 1.5;
            List<string> due = new List<string>();
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; i < cases.Count; i++)
            {
                while (clock.Elapsed.TotalSeconds < i * gap)
                    Thread.Sleep(10);
                string name = cases[i].Item1;
                Scheduler scheduler = new Scheduler(null);
                scheduler.ScheduledBackupDue += e => { lock (due) due.Add(name); };
                schedulers.Add(scheduler);
            }
            List<string> pauseFailures = pauseAndResumeRules();
            Assert.True(clock.Elapsed.TotalSeconds < 58, "the pause and resume rules took until " + clock.Elapsed);
            for (int i = 0; i < cases.Count; i++)
            {
                while (clock.Elapsed.TotalSeconds < 59 + i * gap)
                    Thread.Sleep(10);
                paidHourly();
                cases[i].Item3();
            }
            while (clock.Elapsed.TotalSeconds < 60.5 + (cases.Count - 1) * gap)
                Thread.Sleep(10);
            stop(schedulers);

            Assert.Empty(pauseFailures);
            Assert.Equal(cases.Where(c => c.Item2).Select(c => c.Item1), due);
        }
    }
}
