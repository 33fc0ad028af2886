using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using MPCBClient.Utilities;
using RalraRex.Database;
using RalraRex.DatabaseV2;
using RalraRex.DatabaseV2.ResultObjects;
using RalraRex.Utilities;
using Xunit;
using GlobalSettings = SharedStack.GlobalSettings.Settings;

namespace RalraRex.Tests.EvveLio
{
    /// <summary>
    /// Each test has its own data folder: XDG_DATA_HOME, from which Mono derives the local
    /// application data folder that holds the store and the logs.
    /// </summary>
    public class StoreTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "evvelio-" + Guid.NewGuid().ToString("N"));
        private readonly string built = AppDomain.CurrentDomain.BaseDirectory;

        public StoreTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        }

        public void Dispose()
        {
            Directory.Delete(home, true);
        }

        /// <summary>
        /// The service's own OnceOnlyUpdates.cs, built as a second program against EvveLio.
        /// </summary>
        private string buildServiceOnceOnlyUpdates()
        {
            string source = File.ReadAllText(Path.Combine(built, "..", "..", "001_RalraRex", "src", "OnceOnlyUpdates.cs"));
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", Path.Combine(built, "EvveLio.dll") }, Path.Combine(home, "service.exe"), false);
            options.GenerateExecutable = true;
            CompilerResults result = new CSharpCodeProvider().CompileAssemblyFromSource(options, source, "static class Program { static void Main() { RalraRex.OnceOnlyUpdates.runOnceOnlyUpdates(); } }");
            Assert.Empty(result.Errors);
            return options.OutputAssembly;
        }

        private void run(string program)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + program + "\"") { UseShellExecute = false };
            info.EnvironmentVariables["MONO_PATH"] = built;
            using (Process p = Process.Start(info))
            {
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void OnceOnlySwitchToHttpIsReadByTheOtherProcessAndNotRedone()
        {
            string service = buildServiceOnceOnlyUpdates();
            run(service);
            Assert.Equal("False", Settings.GetSetting(Settings.SettingKey.httpCommunication).value);
            Assert.Equal("True", KVStore.GetValue(KVStore.KVKey.switchToHTTPDone).Value);
            Assert.Equal("http", Website.getProtocolString());

            Settings.SetValue(Settings.SettingKey.httpCommunication, "True");
            Assert.Equal("https", Website.getProtocolString());
            run(service);
            Assert.Equal("True", GlobalSettings.GetSetting(GlobalSettings.SettingKey.httpCommunication).value);
        }

        [Fact]
        public void AliasKeysReadOneValue()
        {
            Settings.SetValue(Settings.SettingKey.SyncFolder, "/home/u/Sync");
            Settings.SetValue(Settings.SettingKey.DeviceId, "dev-1");
            GlobalSettings.SetValue(GlobalSettings.SettingKey.LastBackup, "2024-01-02 03:04:05");

            Assert.Equal("/home/u/Sync", GlobalSettings.GetSetting(GlobalSettings.SettingKey.SyncFolderPath).value);
            Assert.Equal("/home/u/Sync", Settings.cachedSettings.SyncFolderPath);
            Assert.Equal("dev-1", GlobalSettings.GetSetting(GlobalSettings.SettingKey.ComputerSourceID).value);
            Assert.Equal("2024-01-02 03:04:05", Settings.GetSetting(Settings.SettingKey.lastBackupDate).value);
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), Settings.cachedSettings.LastBackupTime);
        }

        private class iFile
        {
            public string resourceId { get; set; }
            public string path = "";
        }

        [Fact]
        public void JournalQueriesOnTheShapesIndexerAndInSyncerUse()
        {
            string folder = @"{syncfolder}\it's";
            StandardQueries.executeScalarInt(@"INSERT INTO file_journal(path, fileName, hash, resourceId, servertime) VALUES ('{syncfolder}\', 'it''s', '', 'r1', 1700000000.25), ('{syncfolder}\it''s\', 'a.txt', '0123456789abcdef0123456789abcdef', 'r2', 0)", DB.file_cache);

            iFolder f = CollectionQueries.GetQueryResult(@"SELECT path || fileName as path, resourceId FROM file_journal WHERE (path like '{syncfolder}\' AND fileName not like '{syncfolder}\') AND length(hash)=0 AND path like '{syncfolder}\%';", DB.file_cache, typeof(iFolder)).Cast<iFolder>().Single();
            Assert.Equal(folder, f.path);
            Assert.Equal("r1", f.resourceId);
            iFile file = CollectionQueries.GetQueryResult(String.Format(@"SELECT path || fileName as path, resourceId FROM file_journal WHERE path like '{0}\' AND length(hash)=32", DBUtils.sqliteEscapeString(folder)), DB.file_cache, typeof(iFile)).Cast<iFile>().Single();
            Assert.Equal(folder + @"\a.txt", file.path);
            Assert.Equal("r2", file.resourceId);

            Assert.Equal(1700000000, StandardQueries.executeScalarInt(QF.select("file_journal", "servertime", "resourceId='" + DBUtils.sqliteEscapeString("r1") + "' AND servertime>=" + 1700000000.0, ""), DB.file_cache));
            Assert.Equal(0, StandardQueries.executeScalarInt(QF.select("file_journal", "servertime", "resourceId='nope'", ""), DB.file_cache));
            Assert.Equal(1, StandardQueries.countOnly(QF.select("file_journal", "*", "resourceId='r2' AND hash!='bb22'", ""), DB.file_cache));
            Assert.Equal(0, StandardQueries.countOnly(QF.select("file_journal", "*", "resourceId='r2' AND hash!='0123456789abcdef0123456789abcdef'", ""), DB.file_cache));
        }

        [Fact]
        public void MessageLandsInTheFileOfItsLogFileAndNoneWritesNothing()
        {
            Logger.logMessage("indexer line", Logger.LogFile.INDEXER);
            LoggerM.logMessage("request line", LoggerM.LogFile.REQUEST);
            LoggerM.logMessage("discarded line", LoggerM.LogFile.NONE);

            string logs = Path.Combine(home, "RalraRex", "logs");
            Assert.Equal(new[] { "INDEXER.log", "REQUEST.log" }, Directory.GetFiles(logs).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Contains("indexer line", File.ReadAllText(Path.Combine(logs, "INDEXER.log")));
            Assert.Contains("request line", File.ReadAllText(Path.Combine(logs, "REQUEST.log")));
        }
    }
}
