using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvveLio.DataTransfer;
using EvveLio.Request.RequestObjects;
using Newtonsoft.Json.Linq;
using RalraRex.DatabaseV2;
using RalraRex.Sync;
using RalraRex.Utilities;
using SharedStack.Sync;
using Xunit;
using GlobalSettings = SharedStack.GlobalSettings.Settings;

namespace RalraRex.Tests.Sync
{
    /// <summary>
    /// The sync folder against the stand-in, through the classes the service starts. This machine
    /// ("A") is logged in last, so the cached credentials the queue processors and the InSyncer
    /// load are its own; a second device ("B") of the same account acts on the server through its
    /// own client. Each test has its own data folder (XDG_DATA_HOME) and sync folder.
    /// </summary>
    public class SyncFolderTests : IDisposable
    {
        private const string EMAIL = "ann@example.com";
        private const string PASSWORD = "correct horse";

        private readonly string home = Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"));
        private readonly string credentials = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "api.cred");
        private readonly string syncFolder;
        private readonly UpQueueProcessor up = new UpQueueProcessor();
        private readonly DownQueueProcessor down = new DownQueueProcessor();

        public SyncFolderTests()
        {
            syncFolder = Path.Combine(home, "Sync");
            Directory.CreateDirectory(syncFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            // The process keeps one settings snapshot; take this test's.
            Settings.populateCacheFromDB();
            File.Delete(credentials);
        }

        public void Dispose()
        {
            up.abort();
            down.abort();
            File.Delete(credentials);
            Directory.Delete(syncFolder, true);
            // A watcher (it has no stop) may still record those deletions.
            Thread.Sleep(500);
            Directory.Delete(home, true);
        }

        private static ALTANIXClient device(string name)
        {
            ALTANIXClient client = new ALTANIXClient(SystemInfo.getResourceDir(), DataSet.sync, true);
            client.signup("Ann", EMAIL, PASSWORD, name, "ident-" + name, 3, "", "");
            return client;
        }

        /// <summary>Logs B in, then A, and starts A's sync as the service does.</summary>
        private ALTANIXClient startDevices()
        {
            ALTANIXClient b = device("B");
            device("A");
            Settings.SetValue(Settings.SettingKey.SyncFolder, syncFolder);
            new QueueMarshall(Initiator.Client_Service).clearAllQueues();
            return b;
        }

        private string write(string relative, string text)
        {
            string path = Path.Combine(syncFolder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>B stores a file (its data uploaded first) in a folder on the server.</summary>
        private string put(ALTANIXClient b, string parentId, string name, string text)
        {
            string path = Path.Combine(home, name);
            File.WriteAllText(path, text);
            string md5 = FileManager.getMD5FromFile(path, new VSS.StandardFile());
            b.uploadData(path, md5);
            return b.storeFiles(new List<FileStoreItem> { new FileStoreItem(md5, name, parentId, new FileInfo(path).Length, md5, "", null, path) })[0].resource_id;
        }

        private static void waitFor(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(200);
            }
        }

        private static long queued(string table)
        {
            return StandardQueries.countOnly("SELECT * FROM " + table, DB.file_cache);
        }

        private static void index()
        {
            Indexer indexer = new Indexer();
            indexer.startIndexing();
            waitFor(() => !indexer.isRunning() && queued("upload_queue") + queued("outgoing_actions") == 0);
            indexer.Dispose();
        }

        private static void pull(bool force)
        {
            IInSyncer syncer = new InSyncer();
            syncer.sync(force);
            syncer.Dispose();
            waitFor(() => queued("download_queue") + queued("incoming_actions") == 0);
        }

        /// <summary>The account's live sync resources on the server, by name.</summary>
        private static Dictionary<string, JToken> onServer(StorageStandIn server)
        {
            return server.state()["resources"].Children<JProperty>().Select(p => p.Value)
                .Where(r => (string)r["dataset"] == "sync" && (string)r["state"] != "deleted" && r["parent_id"].Type != JTokenType.Null)
                .ToDictionary(r => (string)r["name"]);
        }

        [Fact]
        public void IndexedFilesReachTheServerUnchangedOnesStayAndLocalRenameAndDeleteFollow()
        {
            using (StorageStandIn server = new StorageStandIn())
            {
                startDevices();
                write(Path.Combine("Docs", "a.txt"), "alpha");
                write(Path.Combine("Docs", "b.txt"), "beta");
                up.startUpQueueProcessor();

                index();
                Dictionary<string, JToken> files = onServer(server);
                Assert.Equal(new[] { "Docs", "a.txt", "b.txt" }, files.Keys.OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal((string)files["Docs"]["id"], (string)files["a.txt"]["parent_id"]);
                Assert.Equal("active", (string)files["b.txt"]["state"]);
                int changes = server.state()["changes"].Count();

                index();
                Assert.Equal(changes, server.state()["changes"].Count());
                Assert.Single(onServer(server)["a.txt"]["versions"]);

                File.Move(Path.Combine(syncFolder, "Docs", "a.txt"), Path.Combine(syncFolder, "Docs", "a2.txt"));
                File.Delete(Path.Combine(syncFolder, "Docs", "b.txt"));
                write(Path.Combine("Docs", "c.txt"), "gamma");
                index();
                Dictionary<string, JToken> after = onServer(server);
                Assert.Equal(new[] { "Docs", "a2.txt", "c.txt" }, after.Keys.OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal((string)files["a.txt"]["id"], (string)after["a2.txt"]["id"]);
            }
        }

        [Fact]
        public void ServerChangesArriveUnchangedFilesStayAndServerRenameAndDeleteFollow()
        {
            using (new StorageStandIn())
            {
                ALTANIXClient b = startDevices();
                string shared = b.createFolders(new List<FolderCreateRequestItem> { new FolderCreateRequestItem("Shared", new List<SubFolder>()) }, null)[0].resource_id;
                string x = put(b, shared, "x.txt", "ex");
                string y = put(b, shared, "y.txt", "why");
                string old = b.createFolders(new List<FolderCreateRequestItem> { new FolderCreateRequestItem("Old", new List<SubFolder>()) }, null)[0].resource_id;
                put(b, old, "o.txt", "oh");
                down.startDownQueueProcessor();

                pull(true);
                Assert.Equal("ex", File.ReadAllText(Path.Combine(syncFolder, "Shared", "x.txt")));
                string yPath = Path.Combine(syncFolder, "Shared", "y.txt");
                Assert.Equal("why", File.ReadAllText(yPath));
                DateTime marked = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                File.SetLastWriteTimeUtc(yPath, marked);

                b.renameFiles(new List<FileRenameRequestItem> { new FileRenameRequestItem(x, "x2.txt") });
                string z = put(b, shared, "z.txt", "zed");
                pull(true);
                Assert.Equal(new[] { "x2.txt", "y.txt", "z.txt" }, Directory.GetFiles(Path.Combine(syncFolder, "Shared")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(marked, File.GetLastWriteTimeUtc(yPath));
                // An edit on the server reaches a copy not changed here.
                put(b, shared, "y.txt", "why not");
                pull(false);
                Assert.Equal("why not", File.ReadAllText(yPath));

                // A start after an off-time walks the tree: deletes made meanwhile follow too.
                b.removeFiles(new List<FileRemoveRequestItem> { new FileRemoveRequestItem(z) }, true);
                b.removeFolders(new List<FolderRemoveRequestItem> { new FolderRemoveRequestItem(old) }, true);
                put(b, shared, "w.txt", "double-u");
                pull(true);
                Assert.False(Directory.Exists(Path.Combine(syncFolder, "Old")));
                Assert.Equal(new[] { "w.txt", "x2.txt", "y.txt" }, Directory.GetFiles(Path.Combine(syncFolder, "Shared")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

                b.removeFiles(new List<FileRemoveRequestItem> { new FileRemoveRequestItem(y) }, true);
                b.renameFolders(new List<FolderRenameRequestItem> { new FolderRenameRequestItem(shared, "Common") });
                pull(false);
                Assert.False(Directory.Exists(Path.Combine(syncFolder, "Shared")));
                Assert.Equal(new[] { "w.txt", "x2.txt" }, Directory.GetFiles(Path.Combine(syncFolder, "Common")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal("ex", File.ReadAllText(Path.Combine(syncFolder, "Common", "x2.txt")));
                Assert.NotEqual("", GlobalSettings.GetSetting(GlobalSettings.SettingKey.LastSyncSuccessTime).value);

                b.removeFolders(new List<FolderRemoveRequestItem> { new FolderRemoveRequestItem(shared) }, true);
                pull(false);
                Assert.False(Directory.Exists(Path.Combine(syncFolder, "Common")));
            }
        }

        [Fact]
        public void FilesChangedWhileTheServiceRunsArePickedUp()
        {
            using (StorageStandIn server = new StorageStandIn())
            {
                startDevices();
                up.startUpQueueProcessor();
                new Eventor().startListening(syncFolder);

                string a = write(Path.Combine("Docs", "a.txt"), "alpha");
                waitFor(() => onServer(server).ContainsKey("a.txt") && (string)onServer(server)["a.txt"]["state"] == "active");

                File.AppendAllText(a, " and more");
                string md5 = FileManager.getMD5FromFile(a, new VSS.StandardFile());
                waitFor(() => onServer(server)["a.txt"]["versions"].Any(v => (string)v["checksum"] == md5 && (bool)v["active"]));

                string docs = (string)onServer(server)["Docs"]["id"];
                Directory.Move(Path.Combine(syncFolder, "Docs"), Path.Combine(syncFolder, "Papers"));
                waitFor(() => onServer(server).ContainsKey("Papers"));
                Assert.Equal(docs, (string)onServer(server)["Papers"]["id"]);
                Assert.Single(onServer(server)["a.txt"]["versions"], v => (string)v["checksum"] == md5);
            }
        }

        [Fact]
        public void WithoutASyncLicenceTheSyncStopsAtTheLicenceCheck()
        {
            using (new StorageStandIn("--trial-days", "0"))
            {
                ALTANIXClient b = startDevices();
                b.createFolders(new List<FolderCreateRequestItem> { new FolderCreateRequestItem("Shared", new List<SubFolder>()) }, null);
                Settings.Import(Settings.ImportFlags.All);
                Assert.True(Settings.isTrial);

                IInSyncer syncer = new InSyncer();
                syncer.sync(true);
                syncer.Dispose();
                Assert.Equal(0, queued("incoming_actions") + queued("download_queue"));
                Assert.Equal("30000", GlobalSettings.GetSetting(GlobalSettings.SettingKey.SyncRetryDelay).value);
            }
        }
    }
}
