using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;
using BackupAsync = global::RalraRex.RemoteData.Backup.BackupAsync;
using BackupState = global::RalraRex.InterApp.Remoting.RemotedObjects.RemoteCommands.BackupState;
using BackupStatus = global::EvveLio.Request.RequestObjects.BackupStatus;
using DataSet = global::EvveLio.Request.RequestObjects.DataSet;
using FileBrowserStatePersistence = global::RalraRex.Components.FileBrowserStatePersistence;
using RemoteCommands = global::RalraRex.InterApp.Remoting.RemotedObjects.RemoteCommands;

using RunBackupReturnCode = global::RalraRex.RemoteData.Backup.RunBackupReturnCode;
using SingleInstanceServers = global::RalraRex.InterApp.Remoting.ClientServer.SingleInstanceServers;
using StatePersistence = global::RalraRex.DatabaseV2.StatePersistence;
using RemotingBackupProgressReporter = global::SharedStack.RemoteData.Backup.RemotingBackupProgressReporter;

namespace RalraRex.Tests.Backup
{
    /// <summary>
    /// Backup passes against the storage stand-in, as the service starts them: a new BackupAsync
    /// on the remoted progress object, with the service's remoting servers up so the state and
    /// notifications go where the windows would hook them. Each test has its own data folder
    /// (XDG_DATA_HOME) and files, and signs up its own account.
    /// </summary>
    public class BackupTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));
        private readonly string credentials = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "api.cred");
        private readonly string files;
        private readonly List<BackupState> states = new List<BackupState>();
        private int completes, licenseErrors;

        public BackupTests()
        {
            files = Path.Combine(home, "files");
            Directory.CreateDirectory(files);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            File.Delete(credentials);
            startServers();
            RemoteCommands commands = SingleInstanceServers.commands;
            commands.BackupStateChanged.addHandler((s, e) => { lock (states) states.Add(commands.backupState); });
            commands.BackupComplete.addHandler((s, e) => Interlocked.Increment(ref completes));
            commands.LicenseError.addHandler((s, e) => Interlocked.Increment(ref licenseErrors));
        }

        public void Dispose()
        {
            SingleInstanceServers.stopAllServers();
            File.Delete(credentials);
            Directory.Delete(home, true);
        }

        /// <summary>
        /// The service's servers, in this process. A window earlier in this process that heard from
        /// a real service was handed a proxy to its objects, which holds their names here until it
        /// is collected.
        /// </summary>
        internal static void startServers()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SingleInstanceServers.startAllServers();
        }

        private static void signUp()
        {
            new ALTANIXClient(DataSet.backup).signup("Bob", "bob@example.com", "pw", "Bob's PC", "ident-bob", 3, "", "");
        }

        private string write(string relative, string content)
        {
            string path = Path.Combine(files, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Backs up files/docs, less files/docs/skip.
        /// </summary>
        private void select()
        {
            FileBrowserStatePersistence selection = new FileBrowserStatePersistence();
            selection.setDirCheckState(Path.Combine(files, "docs"), true);
            selection.setDirCheckState(Path.Combine(files, "docs", "skip"), false);
            StatePersistence.setStatePersistence(selection);
        }

        private static BackupAsync newBackup()
        {
            return new BackupAsync(new RemotingBackupProgressReporter(), SingleInstanceServers.backupProgress);
        }

        private static void waitForEnd(BackupAsync backup)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (backup.isRunning() && clock.Elapsed.TotalSeconds < 60)
                Thread.Sleep(50);
            Assert.False(backup.isRunning());
        }

        /// <summary>The backed-up files the stand-in holds: name, version count.</summary>
        private static Dictionary<string, int> storedFiles(StorageStandIn server)
        {
            return server.state()["resources"].Children<JProperty>().Select(p => p.Value)
                .Where(r => (string)r["dataset"] == "backup" && !(bool)r["folder"] && (string)r["state"] == "active")
                .ToDictionary(r => (string)r["name"], r => r["versions"].Count());
        }

        private static List<JToken> backups(StorageStandIn server)
        {
            return server.state()["backups"].Children<JProperty>().Select(p => p.Value).OrderBy(b => (DateTime)b["created"]).ToList();
        }

        [Fact]
        public void SelectedFilesReachTheServerOnceAndTheWindowSeesTheState()
        {
            using (StorageStandIn server = new StorageStandIn())
            {
                signUp();
                write(Path.Combine("docs", "a.txt"), "alpha");
                string b = write(Path.Combine("docs", "b.txt"), "bravo");
                write(Path.Combine("docs", "sub", "c.txt"), "charlie");
                write(Path.Combine("docs", "skip", "x.txt"), "x-ray");
                write(Path.Combine("other", "y.txt"), "yankee");
                select();

                BackupAsync backup = newBackup();
                Assert.Equal(RunBackupReturnCode.STARTED, backup.runBackup(false));
                Assert.True(backup.isRunning());
                waitForEnd(backup);

                Assert.Equal(new Dictionary<string, int> { { "a.txt", 1 }, { "b.txt", 1 }, { "c.txt", 1 } }, storedFiles(server));
                JToken first = backups(server).Single();
                Assert.Equal("completed", (string)first["state"]);
                Assert.Equal(3, (long)first["added_files"]);
                Assert.Equal(new[] { BackupState.RUNNING, BackupState.IDLE }, states.ToArray());
                Assert.Equal(1, completes);
                Assert.Equal(3, SingleInstanceServers.backupProgress.filesComplete);
                Assert.Equal(3, SingleInstanceServers.backupProgress.totalFiles);
                Assert.Equal(17, SingleInstanceServers.backupProgress.bytesComplete);
                DateTime last;
                Assert.True(DateTime.TryParse(Settings.GetSetting(Settings.SettingKey.lastBackupDate).value, out last));
                Assert.True((DateTime.Now - last).TotalMinutes < 1);
                Assert.Equal(last.ToString(), Settings.cachedSettings.LastBackupTime.ToString());
                global::RalraRex.ResourceLimits.BackupQuickStat stats = global::RalraRex.ResourceLimits.ResourceLimits.getBackupStats();
                Assert.Equal(3, stats.fileCount);
                Assert.Equal(17, stats.totalSize);

                // One file changes, one is only touched: only the change travels.
                File.WriteAllText(b, "bravo two");
                File.SetLastWriteTimeUtc(Path.Combine(files, "docs", "a.txt"), DateTime.UtcNow.AddMinutes(-5));
                long blobs = server.state()["blobs"].Count();
                backup = newBackup();
                Assert.Equal(RunBackupReturnCode.STARTED, backup.runBackup(false));
                waitForEnd(backup);
                Assert.Equal(new Dictionary<string, int> { { "a.txt", 1 }, { "b.txt", 2 }, { "c.txt", 1 } }, storedFiles(server));
                Assert.Equal(blobs + 1, server.state()["blobs"].Count());
                JToken second = backups(server).Last();
                Assert.Equal("completed", (string)second["state"]);
                Assert.Equal(0, (long)second["added_files"]);
                Assert.Equal(1, (long)second["changed_files"]);
                Assert.Equal(2, SingleInstanceServers.backupProgress.totalFiles);

                // Nothing changed: nothing is sent.
                backup = newBackup();
                backup.runBackup(false);
                waitForEnd(backup);
                Assert.Equal(0, SingleInstanceServers.backupProgress.totalFiles);
                Assert.Equal(blobs + 1, server.state()["blobs"].Count());
                Assert.Equal(3, completes);
            }
        }

        [Fact]
        public void PauseHoldsTheBackupUntilResumedAndStopEndsIt()
        {
            using (StorageStandIn server = new StorageStandIn())
            {
                newBackup().stopBackup();
                signUp();
                write(Path.Combine("docs", "a.txt"), "alpha");
                write(Path.Combine("docs", "b.txt"), "bravo");
                select();

                BackupAsync backup = newBackup();
                // Idle, there is nothing to pause.
                backup.pauseBackup();
                Assert.False(backup.isPaused);
                Assert.Equal(RunBackupReturnCode.STARTED, backup.runBackup(false));
                backup.pauseBackup();
                Thread.Sleep(1500);
                Assert.True(backup.isRunning());
                Assert.True(backup.isPaused);
                Assert.Equal(BackupState.PAUSED, SingleInstanceServers.commands.backupState);
                Assert.Empty(storedFiles(server));
                backup.resumeBackup();
                waitForEnd(backup);
                Assert.Equal(new[] { "a.txt", "b.txt" }, storedFiles(server).Keys.OrderBy(n => n));
                Assert.Equal(new[] { BackupState.RUNNING, BackupState.PAUSED, BackupState.RUNNING, BackupState.IDLE }, states.ToArray());

                write(Path.Combine("docs", "c.txt"), "charlie");
                Settings.SetValue(Settings.SettingKey.lastBackupDate, "");
                backup = newBackup();
                Assert.Equal(RunBackupReturnCode.STARTED, backup.runBackup(false));
                backup.pauseBackup();
                backup.stopBackup();
                Assert.False(backup.isRunning());
                Assert.Equal(BackupState.IDLE, SingleInstanceServers.commands.backupState);
                Assert.Equal(new[] { "a.txt", "b.txt" }, storedFiles(server).Keys.OrderBy(n => n));
                Assert.NotEqual("", Settings.GetSetting(Settings.SettingKey.lastBackupDate).value);
                Assert.Equal(1, completes);
            }
        }

        /// <summary>
        /// What the windows do (MainForm), run by Mono's C# shell as a second process: connect,
        /// hook BackupStateChanged with a handler of their own, send START_BACKUP, and print each
        /// state the service reports until it is back to idle.
        /// </summary>
        private const string WINDOW_SCRIPT = @"
using System.Threading;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.InterApp.Remoting.RemotedObjects;
SingleInstanceClients.initAllClients();
ManualResetEvent connected = new ManualResetEvent(false);
SingleInstanceClients.commands.Connected += (s, e) => connected.Set();
SingleInstanceClients.connectClients();
bool up = connected.WaitOne(30000);
RemoteCommands commands = (RemoteCommands)SingleInstanceClients.commands.remoteObject.remotedObject;
List<string> seen = new List<string>();
ManualResetEvent idle = new ManualResetEvent(false);
RemoteEvent changed = new RemoteEvent();
changed.addHandler((s, e) => { RemoteCommands.BackupState state = commands.backupState; lock (seen) seen.Add(state.ToString()); if (state == RemoteCommands.BackupState.IDLE) idle.Set(); });
commands.BackupStateChanged.addHandler(new EventHandler(changed.raise));
new SingleCommanderClient().runCommandAsync(SafeClientCommands.COMMAND.START_BACKUP);
bool done = idle.WaitOne(60000);
lock (seen) Console.WriteLine(String.Join("" "", seen));
SingleInstanceClients.stopAllClients();
";

        [Fact]
        public void ACommandFromAnotherProcessStartsTheBackupAndItsStateGoesBack()
        {
            using (StorageStandIn server = new StorageStandIn())
            {
                signUp();
                write(Path.Combine("docs", "a.txt"), "alpha");
                select();
                // As the service hooks it (RalraRexService._remoteCommands_StartBackup).
                BackupAsync backup = null;
                SingleInstanceServers.commands.StartBackup.addHandler((s, e) =>
                {
                    if (backup != null && backup.isRunning())
                        return;
                    backup = newBackup();
                    backup.runBackup(false);
                });

                string script = Path.Combine(home, "window.cs");
                File.WriteAllText(script, WINDOW_SCRIPT);
                string built = AppDomain.CurrentDomain.BaseDirectory;
                ProcessStartInfo info = new ProcessStartInfo("csharp", "-r:\"" + Path.Combine(built, "EvveLio.dll") + "\" \"" + script + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                info.EnvironmentVariables["MONO_PATH"] = built;
                string output;
                using (Process window = Process.Start(info))
                {
                    output = window.StandardOutput.ReadToEnd().Trim();
                    Assert.True(window.WaitForExit(60000));
                }

                Assert.Equal("RUNNING IDLE", output);
                Assert.Equal(new[] { BackupState.RUNNING, BackupState.IDLE }, states.ToArray());
                Assert.Equal(new[] { "a.txt" }, storedFiles(server).Keys);
            }
        }
    }
}
