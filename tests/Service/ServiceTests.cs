using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using global::EvveLio.Request.RequestObjects;
using Newtonsoft.Json.Linq;
using RalraRex.Components;
using RalraRex.DatabaseV2;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.Utilities;
using Xunit;

namespace RalraRex.Tests.Service
{
    /// <summary>
    /// The service as the user's machine runs it: RalraRex.exe under mono-service, from a copy of
    /// the build folder, with the storage stand-in up and a device logged in.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));
        private readonly string install;
        // It offers the version the program has (AppInfo.Version, read with no brand set).
        private StorageStandIn server = new StorageStandIn("--latest-version", "1.4.0.6");
        private string channel, deviceId;

        public ServiceTests()
        {
            install = Path.Combine(home, "app");
            string built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            Directory.CreateDirectory(Path.Combine(install, "Config"));
            foreach (string file in Directory.GetFiles(built))
                File.Copy(file, Path.Combine(install, Path.GetFileName(file)));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            Settings.populateCacheFromDB();
        }

        public void Dispose()
        {
            try
            {
                stop();
            }
            finally
            {
                server.Dispose();
                Directory.Delete(home, true);
            }
        }

        /// <summary>Signs up and logs this machine in, with a sync folder and a backup selection.</summary>
        private void logIn()
        {
            string credentials = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "api.cred");
            ALTANIXClient client = new ALTANIXClient(SystemInfo.getResourceDir(), DataSet.backup, true);
            client.signup("Ann", "ann@example.com", "correct horse", "Ann PC", "ident", 3, "", "");
            File.Copy(credentials, Path.Combine(install, "Config", "api.cred"));
            deviceId = client.deviceId;
            write("sync/a.txt", "to sync");
            write("docs/d.txt", "to back up");
            Settings.SetValue(Settings.SettingKey.SyncFolderPath, Path.Combine(home, "sync"));
            FileBrowserStatePersistence selection = new FileBrowserStatePersistence();
            selection.setDirCheckState(Path.Combine(home, "docs"), true);
            StatePersistence.setStatePersistence(selection);
            Settings.Import(Settings.ImportFlags.All);
            channel = Settings.GetSetting(Settings.SettingKey.DeviceChannel).value;
            File.Delete(credentials);
        }

        private void write(string relative, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(home, relative)));
            File.WriteAllText(Path.Combine(home, relative), text);
        }

        private string log()
        {
            string file = Path.Combine(SystemInfo.getResourceDir(), "logs", "service.log");
            if (!File.Exists(file))
                return "";
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        private void start()
        {
            ProcessStartInfo info = new ProcessStartInfo("mono-service", "-l:\"" + Path.Combine(home, "service.lock") + "\" -d:\"" + install + "\" \"" + Path.Combine(install, "RalraRex.exe") + "\"");
            info.UseShellExecute = false;
            info.EnvironmentVariables["AWS_REGION"] = "us-east-1";
            info.EnvironmentVariables["AWS_ENDPOINT_URL_S3"] = "http://" + StorageStandIn.HOST;
            Process.Start(info).WaitForExit();
            int started = count("computer backup service started");
            waitFor(() => count("computer backup service started") > started);
        }

        private void stop()
        {
            string lockFile = Path.Combine(home, "service.lock");
            if (!File.Exists(lockFile))
                return;
            // As kill stops it: mono-service runs OnStop on SIGTERM.
            string pid = File.ReadAllText(lockFile).Trim();
            Process.Start("kill", pid).WaitForExit();
            waitFor(() => !Directory.Exists("/proc/" + pid));
        }

        private int count(string text)
        {
            return log().Split('\n').Count(l => l.Contains(text));
        }

        private static void waitFor(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(200);
            }
        }

        private void publish(string message)
        {
            using (WebClient web = new WebClient())
                web.UploadString("http://push.storage.example/push/publish/" + channel, message);
        }

        private string setting(Settings.SettingKey key)
        {
            return Settings.GetSetting(key).value;
        }

        private string[] onServer()
        {
            return server.state()["resources"].Children<JProperty>().Select(p => (string)p.Value["name"]).ToArray();
        }

        [Fact]
        public void TheServiceBacksUpSyncsAnswersPushesAndStopsCleanly()
        {
            logIn();
            // Sent while the service was down: found in the channel's history at start.
            publish("{\"type\":\"log_request\",\"device_id\":\"" + deviceId + "\",\"timestamp\":1765700000}");
            start();
            waitFor(() => setting(Settings.SettingKey.LAST_LOG_SEND_REQUEST_PROCESSED) == "1765700000");
            Assert.Contains(Directory.GetFiles(Path.Combine(server.dataFolder, "bodies", "s3"), "*", SearchOption.AllDirectories), f => f.Contains(deviceId));
            waitFor(() => onServer().Contains("a.txt"));

            // Start backup, as the window sends it.
            new SingleCommanderClient().runCommandAsync(SafeClientCommands.COMMAND.START_BACKUP);
            waitFor(() => onServer().Contains("d.txt") && setting(Settings.SettingKey.lastBackupDate) != "");

            publish("{\"type\":\"run_repair\",\"repair_type\":\"index\",\"timestamp\":7}");
            publish("{\"type\":\"remote_backup_start\",\"timestamp\":8}");
            Settings.SetValue(Settings.SettingKey.BackupSpaceUsed, "999");
            publish("{\"type\":\"sync_notify\",\"settings\":true,\"device_id\":\"" + deviceId + "\"}");
            waitFor(() => setting(Settings.SettingKey.LAST_REPAIR_TOOL_RUN) == "7" && setting(Settings.SettingKey.LAST_REMOTE_BACKUP_START_REQUESTED) == "8");
            Assert.Contains("repair index done", File.ReadAllText(Path.Combine(SystemInfo.getResourceDir(), "repair", "repair.txt")));
            waitFor(() => setting(Settings.SettingKey.BackupSpaceUsed) != "999");

            stop();
            Assert.Contains("computer backup service stopped", log());
        }

        [Fact]
        public void OtherDevicesAndHandledRequestsAreIgnoredAndAnUpdateReachesTheWindow()
        {
            logIn();
            publish("{\"type\":\"log_request\",\"device_id\":\"other\",\"timestamp\":1765700001}");
            publish("{\"type\":\"run_repair\",\"repair_type\":\"index\",\"timestamp\":9}");
            Settings.SetValue(Settings.SettingKey.LAST_REPAIR_TOOL_RUN, "9");
            Settings.SetValue(Settings.SettingKey.BackupSpaceUsed, "999");
            start();
            waitFor(() => onServer().Contains("a.txt"));
            publish("{\"type\":\"sync_notify\",\"settings\":true,\"device_id\":\"other\"}");
            waitFor(() => count("push message") == 1);
            Thread.Sleep(2000);
            Assert.Equal("", setting(Settings.SettingKey.LAST_LOG_SEND_REQUEST_PROCESSED));
            Assert.False(File.Exists(Path.Combine(SystemInfo.getResourceDir(), "repair", "repair.txt")));
            Assert.Equal("999", setting(Settings.SettingKey.BackupSpaceUsed));

            // The hourly update check, as the scheduler runs it: Updater.exe answers "up to date"
            // and the window is not told; once the stand-in offers a newer version, it answers 1
            // and the window hears ApplicationUpdated.
            bool updated = false;
            RemoteEvent window = new RemoteEvent();
            window.addHandler((sender, e) => updated = true);
            SingleInstanceClients.initAllClients();
            SingleInstanceClients.connectClients();
            waitFor(() => SingleInstanceClients.commands.remoteObject.remotedObject != null);
            ((RemoteCommands)SingleInstanceClients.commands.remoteObject.remotedObject).ApplicationUpdated.addHandler(window.raise);
            Settings.SetValue(Settings.SettingKey.lastSoftwareUpdateDate, DateTime.Now.AddHours(-2).ToString());
            waitFor(() => count("Starting software update...") == 2, 90);
            Thread.Sleep(5000);
            Assert.False(updated);
            server.Dispose();
            server = new StorageStandIn("--latest-version", "9.0.0.0");
            Settings.SetValue(Settings.SettingKey.lastSoftwareUpdateDate, DateTime.Now.AddHours(-2).ToString());
            waitFor(() => updated, 90);
            SingleInstanceClients.stopAllClients();
        }
    }
}
