using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using EvveLio.DataTransfer;
using EvveLio.Request;
using EvveLio.Request.RequestObjects;
using EvveLio.Request.RequestObjects.File;
using Newtonsoft.Json.Linq;
using RalraRex.Utilities;
using SharedStack.RemoteData.Backup;
using Xunit;
using Client = EvveLio.Client;
using Hash = EvveLio.Utilities.Hash;

namespace RalraRex.Tests.EvveLio
{
    /// <summary>
    /// The storage-API client against the stand-in. Each test has its own data folder
    /// (XDG_DATA_HOME) and starts without the cached credentials and risk-file list, which lie
    /// beside the library.
    /// </summary>
    public class ClientTests : IDisposable
    {
        private const string EMAIL = "ann@example.com";
        private const string PASSWORD = "correct horse";
        private const long PARTNER = 3;

        private readonly string home = Path.Combine(Path.GetTempPath(), "evvelio-" + Guid.NewGuid().ToString("N"));
        private readonly string credentials = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "api.cred");
        private readonly string riskFiles = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "spf.dat");

        public ClientTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            File.Delete(credentials);
        }

        public void Dispose()
        {
            File.Delete(credentials);
            File.Delete(riskFiles);
            Directory.Delete(home, true);
        }

        private static ALTANIXClient newClient()
        {
            return new ALTANIXClient(SystemInfo.getResourceDir(), DataSet.backup, true);
        }

        /// <summary>
        /// Signs Ann up and logs this machine in; the client holds the session.
        /// </summary>
        private static ALTANIXClient signedUp(out AuthResponse login)
        {
            ALTANIXClient client = newClient();
            login = client.signup("Ann", EMAIL, PASSWORD, "Ann's PC", "ident-ann", PARTNER, "", "");
            return client;
        }

        private static ALTANIXClient signedUp()
        {
            AuthResponse login;
            return signedUp(out login);
        }

        private string log(string name)
        {
            string file = Path.Combine(home, "RalraRex", "logs", name + ".log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        private static byte[] randomBytes(int count, int seed)
        {
            byte[] data = new byte[count];
            new Random(seed).NextBytes(data);
            return data;
        }

        private static FileDataCheckResponseItem dataCheck(Client client, string md5)
        {
            return new FileDatacheckRequest(new List<string> { md5 }).execute(client.accessToken, client.tokenSecret, client.userId).result.check_results.Single();
        }

        /// <summary>
        /// Stores the data as Documents\name in the device's backup and uploads it by signed URL.
        /// </summary>
        private static void backUp(Client client, string name, byte[] data)
        {
            string md5 = FileManager.getMD5FromByteArray(data);
            FolderCreateResponseItem folder = new FolderCreateRequest(DataSet.backup, new List<FolderCreateRequestItem> { new FolderCreateRequestItem("Documents", new List<SubFolder>()) }, null).execute(client.accessToken, client.tokenSecret, client.userId).result.paths.Single();
            FileStoreItem item = new FileStoreItem("k1", name, folder.resource_id, data.Length, md5, "", null, @"C:\Users\ann\Documents\" + name);
            Assert.Equal(OperationResult.success, new FileStoreRequest(new List<FileStoreItem> { item }, DataSet.backup).execute(client.accessToken, client.tokenSecret, client.userId).result.files.Single().operation_result);
            UploadRequest upload = UploadRequest.fromDataCheckItem(dataCheck(client, md5));
            upload.Checksum = md5;
            new Uploader(upload).upload(null, new MemoryStream(data));
        }

        [Fact]
        public void SignupLogsInTheDeviceAndTheNextClientRestoresTheSession()
        {
            using (StorageStandIn server = new StorageStandIn())
            {
                AuthResponse login;
                signedUp(out login);
                Assert.Equal(login.device_id, Settings.GetSetting(Settings.SettingKey.ComputerSourceID).value);

                ALTANIXClient restored = newClient();
                Assert.Equal(login.user_id, restored.userId);
                Assert.Equal(login.device_id, restored.deviceId);
                Assert.Equal(login.token, restored.accessToken);
                Assert.Equal(EMAIL, restored.username);

                restored.sendDevicePoll();
                restored.sendDeviceDebug(new List<DeviceDebugListItem> { new DeviceDebugListItem("app_launched", DateTime.Now) });
                JToken device = server.state()["devices"][login.device_id];
                Assert.True((DateTime)device["last_poll"] > DateTime.UtcNow.AddMinutes(-5));
                Assert.Contains("app_launched", device["debug"].ToString());
            }
        }

        [Fact]
        public void SigningUpAgainGets409AndStillLogsInThenCredentialsValidateAndTheTokenRefreshes()
        {
            using (new StorageStandIn())
            {
                AuthResponse first, again;
                signedUp(out first);
                signedUp(out again);
                Assert.Contains("\"code\":409", log("REQUEST"));
                Assert.Equal(first.user_id, again.user_id);
                Assert.Equal(first.device_id, again.device_id);

                ALTANIXClient client = newClient();
                Assert.Equal(first.user_id, client.validateLoginCredentials(0, EMAIL, Hash.MD5(PASSWORD), PARTNER).User_ID);

                string oldToken = client.accessToken;
                AuthResponse refreshed = client.getNewToken(PARTNER);
                Assert.NotEqual(oldToken, refreshed.token);
                Assert.Equal(first.device_id, refreshed.device_id);
                ALTANIXClient next = newClient();
                Assert.Equal(refreshed.token, next.accessToken);
                next.sendDevicePoll();
            }
        }

        [Fact]
        public void AWrongSecretRaisesAuthFailedAndGridException401()
        {
            using (new StorageStandIn())
            {
                ALTANIXClient session = signedUp();
                Client client = new Client("not the session's secret", "pelsarex_dotnet", SystemInfo.getResourceDir(), DataSet.none, true, "", "http");
                client.accessToken = session.accessToken;
                client.userId = session.userId;
                int raised = 0;
                client.AuthFailed += e => raised++;

                GridException refused = Assert.Throws<GridException>(() => client.sendDevicePoll());
                Assert.Equal(401, refused.GridError.code);
                Assert.Equal(1, raised);
            }
        }

        [Fact]
        public void AnUndecodableReplyIsCode999()
        {
            using (new StorageStandIn())
            {
                signedUp();
            }

            // Where the server stood, something answers 200 with a page instead of JSON.
            using (HttpListener page = new HttpListener())
            {
                page.Prefixes.Add("http://127.0.0.1:80/");
                page.Prefixes.Add("http://" + StorageStandIn.HOST + ":80/");
                page.Start();
                Thread answer = new Thread(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = page.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes("<html><body>Service unavailable</body></html>");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                answer.Start();

                GridException undecodable = Assert.Throws<GridException>(() => newClient().sendDevicePoll());
                Assert.Equal(999, undecodable.GridError.code);
                Assert.Contains("Service unavailable", log("SERVER_DECODE_LOG"));
                // An account creation's request, which holds the password, stays out of the log.
                Assert.ThrowsAny<Exception>(() => newClient().signup("Bob", "bob@example.com", "bobs secret", "Bob's PC", "ident-bob", PARTNER, "", ""));
                Assert.DoesNotContain("bobs secret", log("SERVER_DECODE_LOG"));
                Assert.True(answer.Join(10000));
            }
        }

        [Fact]
        public void ImportTakesTheTrialLicenceUsageRootsAndChannelAndTheFreeUpgradeLeavesTheTrial()
        {
            using (new StorageStandIn("--trial-days", "30", "--trial-space", "1000000"))
            {
                ALTANIXClient client = signedUp();
                Assert.Equal(OperationResult.failed, client.upgradeToFreeAccount().operation_result);

                Settings.Import(Settings.ImportFlags.All);
                Assert.True(Settings.isTrial);
                Assert.Equal(29, Settings.cachedSettings.TrialDaysLeft);
                Assert.Equal(1000000, Settings.cachedSettings.ResourceLimitAsBytes);
                Assert.Equal(0, Settings.cachedSettings.BackupSpaceUsed);
                Assert.Equal(client.getUserDevices().Single().resource_root, Settings.cachedSettings.BackupRootResourceId);
                Assert.NotEmpty(Settings.cachedSettings.SyncRootResourceId);
                Assert.NotEmpty(Settings.GetSetting(Settings.SettingKey.DeviceChannel).value);
                Assert.Equal(Settings.cachedSettings.BackupRootResourceId, newClient().rootResourceId);
            }
        }

        [Fact]
        public void RiskFileReportCarriesTheQueueAndSpfDat()
        {
            using (StorageStandIn server = new StorageStandIn())
            {
                ALTANIXClient client = signedUp();
                File.WriteAllText(riskFiles, @"C:\Users\ann\mail.pst|2048||");

                client.sendRiskFiles(new[] { new BackupQueueItem { filePath = @"C:\Users\ann\busy.db", size = 10 } });
                Assert.Equal("True", KVStore.GetValue(KVStore.KVKey.RiskFilesSent).Value);
                Assert.Equal(new[] { @"C:\Users\ann\busy.db|10", @"C:\Users\ann\mail.pst|2048" }, server.state()["accounts"].Children<JProperty>().Single().Value["risk_files"].Values<string>());
            }
        }

        [Fact]
        public void CacheCleanTimerRemovesCacheFoldersOlderThanAWeek()
        {
            newClient();
            string old = Path.Combine(SystemInfo.getResourceDir(), "cache", "01010100");
            string fresh = Path.Combine(SystemInfo.getResourceDir(), "cache", DateTime.UtcNow.ToString("ddMMyyhh"));
            Directory.CreateDirectory(old);
            Directory.CreateDirectory(fresh);
            Directory.SetLastWriteTimeUtc(old, DateTime.UtcNow.AddDays(-8));

            ALTANIXClient.startCacheCleanTimer();
            for (int i = 0; i < 90 && Directory.Exists(old); i++)
                Thread.Sleep(500);
            Assert.False(Directory.Exists(old));
            Assert.True(Directory.Exists(fresh));
        }

        [Fact]
        public void UploadsBySignedUrlResumeFromTheServersRangeAndAContentMd5MismatchFails()
        {
            using (new StorageStandIn())
            {
                ALTANIXClient client = signedUp();

                byte[] data = randomBytes(300000, 1);
                string md5 = FileManager.getMD5FromByteArray(data);
                FileDataCheckResponseItem check = dataCheck(client, md5);
                Assert.False(check.found);
                UploadRequest mismatched = UploadRequest.fromDataCheckItem(check);
                mismatched.Checksum = FileManager.getMD5FromByteArray(randomBytes(10, 2));
                Assert.Throws<ContentMD5Exception>(() => new Uploader(mismatched).upload(null, new MemoryStream(data)));
                Assert.False(dataCheck(client, md5).found);

                // Disposed while it sends (as a backup stop does), the upload ends quietly.
                UploadRequest stopped = UploadRequest.fromDataCheckItem(check);
                stopped.Checksum = md5;
                Uploader stopping = new Uploader(stopped);
                stopping.upload((sender, e) => stopping.Dispose(), new MemoryStream(data));
                Assert.False(dataCheck(client, md5).found);

                UploadRequest signed = UploadRequest.fromDataCheckItem(check);
                signed.Checksum = md5;
                new Uploader(signed).upload(null, new MemoryStream(data));
                Assert.True(dataCheck(client, md5).found);

                // An earlier attempt broke off after 100000 bytes.
                byte[] big = randomBytes(250000, 3);
                string bigMd5 = FileManager.getMD5FromByteArray(big);
                ResumableUploadUrl url = new FileStartUploadRequest(new List<string> { bigMd5 }).execute(client.accessToken, client.tokenSecret, client.userId).result.upload_urls.Single();
                HttpWebRequest part = (HttpWebRequest)WebRequest.Create(url.upload_url);
                part.Method = "PUT";
                part.AllowAutoRedirect = false;
                part.Headers[HttpRequestHeader.ContentRange] = "bytes 0-99999/250000";
                part.ContentLength = 100000;
                using (Stream body = part.GetRequestStream())
                    body.Write(big, 0, 100000);
                using (HttpWebResponse incomplete = (HttpWebResponse)part.GetResponse())
                    Assert.Equal(308, (int)incomplete.StatusCode);

                UploadRequest resumable = UploadRequest.fromResumeableUploadItem(url);
                resumable.Checksum = bigMd5;
                resumable.AttemptResume = true;
                List<long> sentFrom = new List<long>();
                new Uploader(resumable).upload((sender, e) => sentFrom.Add(e.transferred - e.incrementTransferred), new MemoryStream(big));
                Assert.Equal(100000, sentFrom.First());
                Assert.True(dataCheck(client, bigMd5).found);
            }
        }

        [Fact]
        public void RestoreDownloadsAsyncAndADownloadByLinkKeepsTheOldFileWhenTheChecksumDiffers()
        {
            using (new StorageStandIn())
            {
                ALTANIXClient client = signedUp();
                byte[] data = randomBytes(200000, 4);
                string md5 = FileManager.getMD5FromByteArray(data);
                backUp(client, "report.doc", data);

                ALTANIXClient restore = newClient();
                FolderDetail folder = restore.getFolderList(restore.getUserDevices().Single().resource_root, true).Single();
                FileDetail file = restore.getFileList(folder.resource_id, ResourceStatus.Processing | ResourceStatus.Completed).Single();
                Assert.Equal(md5, file.checksum);
                string restored = Path.Combine(home, "restore", "Documents", "report.doc");
                ManualResetEvent done = new ManualResetEvent(false);
                object completedFor = null;
                long received = 0;
                // Mono's WebClient raises progress on pool threads, not always in order, and may
                // raise the last after the completion.
                restore.progressChanged += (sender, e) => { lock (done) received = Math.Max(received, e.BytesReceived); };
                restore.downloadComplete += (sender, e) => { completedFor = e.UserState; done.Set(); };
                Assert.True(restore.downloadResourceAsync(file.resource_id, restored, "report", decrypt: true));
                Assert.True(done.WaitOne(30000));
                Assert.Equal("report", completedFor);
                SpinWait.SpinUntil(() => Interlocked.Read(ref received) == data.Length, 5000);
                Assert.Equal(data.Length, received);
                Assert.Equal(data, File.ReadAllBytes(restored));

                // A download that fails leaves the file restored before as it was.
                Downloader failing = new Downloader();
                AsyncCompletedEventArgs failed = null;
                failing.downloadComplete += (sender, e) => { failed = e; done.Set(); };
                done.Reset();
                Assert.True(failing.downloadFileAsync("http://" + StorageStandIn.HOST + "/transfer/download/none", restored, null));
                Assert.True(done.WaitOne(30000));
                Assert.NotNull(failed.Error);
                Assert.Equal(data, File.ReadAllBytes(restored));

                string link = new FileDownloadRequest { resource_ids = new List<string> { file.resource_id } }.execute(client.accessToken, client.tokenSecret, client.userId).result.download_links.Single().link;
                string local = Path.Combine(home, "report.doc");
                File.WriteAllText(local, "the old report");
                Assert.False(new Downloader().downloadFile(link, local, FileManager.getMD5FromByteArray(randomBytes(10, 5))));
                Assert.Equal("the old report", File.ReadAllText(local));
                Assert.True(new Downloader().downloadFile(link, local, md5));
                Assert.Equal(data, File.ReadAllBytes(local));
            }
        }

        [Fact]
        public void LogUploadPutsTheZipInTheLogBucket()
        {
            using (new StorageStandIn())
            {
                ALTANIXClient client = signedUp();
                UploadCredentialsResponse bucket = new UploadCredentialsRequest().execute(client.accessToken, client.tokenSecret, client.userId).result;
                string zip = Path.Combine(home, "logs.zip");
                byte[] data = randomBytes(5000, 6);
                File.WriteAllBytes(zip, data);

                // AWSSDK finds the bucket's host through its own configuration.
                Environment.SetEnvironmentVariable("AWS_REGION", "us-east-1");
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://" + StorageStandIn.HOST);
                try
                {
                    Assert.True(LogUploader.uploadLogsToS3(zip, bucket.upload_bucket, client.userId.ToString(), client.deviceId, bucket.key_id, bucket.secret_key));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("AWS_REGION", null);
                    Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
                }
                using (WebClient reader = new WebClient())
                    Assert.Equal(data, reader.DownloadData("http://" + StorageStandIn.HOST + "/" + bucket.upload_bucket + "/" + client.userId + "." + client.deviceId + ".zip"));
            }
        }
    }
}
