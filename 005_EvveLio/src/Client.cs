using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using EvveLio.DataTransfer;
using EvveLio.Request;
using EvveLio.Request.RequestObjects;
using EvveLio.Request.RequestObjects.Account;
using MPCBClient.Utilities;

namespace EvveLio
{
    public delegate void AuthFailedEventHandler(AuthFailedEventArgs e);

    /// <summary>
    /// Raised when the server refuses a request's credentials (error 401).
    /// </summary>
    public class AuthFailedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The storage-API client: holds the session (user, device, token and the secret requests are
    /// signed with) and makes the calls. Each call is sent as the request object's own
    /// execute does; a reply whose error code is not 200 comes back as a GridException.
    /// The sync and backup calls live in their own files of this class.
    /// </summary>
    public partial class Client : IDisposable
    {
        /// <summary>How many changes one sync/changes page holds.</summary>
        private const long SYNC_CHANGES_PAGE = 500;

        public string appNameKey { get; set; }
        public long userId { get; set; }
        public string deviceId { get; set; }
        public string rootResourceId { get; set; }
        public DataSet dataset { get; private set; }
        public string accessToken { get; set; }
        public string tokenSecret { get; private set; }
        public string username { get; set; }

        public event AuthFailedEventHandler AuthFailed;
        public event DownloadProgressChangedEventHandler progressChanged;
        public event AsyncCompletedEventHandler downloadComplete;

        private Downloader _downloader;

        /// <summary>
        /// The app key and protocol apply to every request this process makes; the working
        /// directory holds the download cache. keepAlive is taken for the callers' sake: the
        /// connections to a host are kept and shared through its service point anyway.
        /// </summary>
        public Client(string tokenSecret, string appNameKey, string workingDirectory, DataSet dataset, bool keepAlive, string rootResourceId, string protocol)
        {
            this.tokenSecret = tokenSecret;
            this.appNameKey = appNameKey;
            this.dataset = dataset;
            this.rootResourceId = rootResourceId;

            RequestConfig.AppKey = appNameKey;
            RequestConfig.Protocol = protocol;
            FileManager.setWorkingDir(workingDirectory);

            _downloader = new Downloader();
            _downloader.progressChanged += (sender, e) =>
            {
                DownloadProgressChangedEventHandler handler = progressChanged;
                if (handler != null)
                    handler(this, e);
            };
            _downloader.downloadComplete += (sender, e) =>
            {
                AsyncCompletedEventHandler handler = downloadComplete;
                if (handler != null)
                    handler(this, e);
            };
        }

        /// <summary>
        /// Sends the request with this session's credentials and returns its result; raises
        /// AuthFailed before the GridException of a 401 goes on to the caller.
        /// </summary>
        internal TReturn execute<TReturn>(RequestParams<TReturn> request)
        {
            try
            {
                return request.execute(accessToken, tokenSecret, userId).result;
            }
            catch (GridException e)
            {
                if (e.GridError.code == 401)
                {
                    AuthFailedEventHandler handler = AuthFailed;
                    if (handler != null)
                        handler(new AuthFailedEventArgs());
                }
                throw;
            }
        }

        /// <summary>
        /// Reports the files a backup could not read (gzipped, Base64 "path|size||" entries).
        /// </summary>
        public void sendRiskFiles(string gzippedFileData)
        {
            execute(new GhostFilesRequest(gzippedFileData));
        }

        /// <summary>
        /// Asks for the free account upgrade; verifyHash proves the request comes from this app for
        /// this user and device.
        /// </summary>
        public FreeGigUpdateResponse upgradeToFreeAccount(long partnerId, string verifyHash)
        {
            return execute(new FreeGigUpdateRequest(verifyHash));
        }

        /// <summary>
        /// Tells the server this device is online and which version it runs.
        /// </summary>
        public void sendDevicePoll()
        {
            execute(new DevicePollRequest(RequestConfig.APP_VERSION));
        }

        public void sendDeviceDebug(List<DeviceDebugListItem> items)
        {
            execute(new DeviceDebugRequest { keys = items });
        }

        /// <summary>
        /// Reports a finished restore: how many files and bytes came back, and when.
        /// </summary>
        public void sendRestoreStats(long files, long bytes, DateTime startTime, DateTime endTime, bool fullRestore, string deviceId)
        {
            execute(new SendDeviceRestoreStatsRequest(files, bytes, startTime, endTime, fullRestore, deviceId));
        }

        /// <summary>
        /// The account's devices, each with its backup root.
        /// </summary>
        public List<Device> getUserDevices()
        {
            return execute(new ListAccountDevicesRequest()).devices ?? new List<Device>();
        }

        /// <summary>
        /// The folders directly in the folder, without deleted ones.
        /// </summary>
        public List<FolderDetail> getFolderList(string folderResourceId, bool includeDetail)
        {
            ListFolderResourcesResponse response = execute(new ListFolderResourcesRequest(folderResourceId) { exclude_files = true, include_detail = includeDetail });
            return (response.folders ?? new List<FolderDetail>()).Where(f => f.state != ResourceStatus.deleted).ToList();
        }

        /// <summary>
        /// The files directly in the folder whose state is one of states.
        /// </summary>
        public List<FileDetail> getFileList(string folderResourceId, ResourceStatus states)
        {
            ListFolderResourcesResponse response = execute(new ListFolderResourcesRequest(folderResourceId) { exclude_folders = true });
            return (response.files ?? new List<FileDetail>()).Where(f => (f.state & states) != 0).ToList();
        }

        /// <summary>
        /// Starts downloading the file's current data to destinationPath; progressChanged and
        /// downloadComplete follow. False when it could not be started: the server has no link for
        /// it, or the request failed. The server keeps data as it was uploaded, so decrypt has
        /// nothing to undo.
        /// </summary>
        public bool downloadResourceAsync(string resourceId, string destinationPath, object userState, bool decrypt)
        {
            try
            {
                FileDownloadResponse response = execute(new FileDownloadRequest { resource_ids = new List<string> { resourceId } });
                FileDownloadResponseItem item = response.download_links == null ? null : response.download_links.FirstOrDefault();
                if (item == null || String.IsNullOrEmpty(item.link))
                {
                    LoggerM.logMessage("No download link for (" + resourceId + "): " + (item != null && item.error != null ? item.error.message : ""), LoggerM.LogFile.DOWNLOADER);
                    return false;
                }

                return _downloader.downloadFileAsync(item.link, destinationPath, userState);
            }
            catch (Exception e)
            {
                LoggerM.logException(e, LoggerM.LogFile.DOWNLOADER);
                return false;
            }
        }

        public void tryCancelAsyncDownload()
        {
            _downloader.cancelDownloads();
        }

        /// <summary>
        /// Everything in the sync folder on the server, folders and files, as change-log entries
        /// (walked from the sync root), and the deletes made since the last sync pass
        /// (LastSyncSuccessTime), which the walk no longer finds.
        /// </summary>
        public ChangeLog getSyncFolderChangeLogSnapshot()
        {
            string root = dataset == DataSet.sync && !String.IsNullOrEmpty(rootResourceId) ? rootResourceId : execute(new RootResourcesRequest()).sync_root;

            ChangeLog log = new ChangeLog();
            Queue<string> folders = new Queue<string>();
            folders.Enqueue(root);
            while (folders.Count > 0)
            {
                ListFolderResourcesResponse response = execute(new ListFolderResourcesRequest(folders.Dequeue()));
                foreach (FolderDetail folder in response.folders ?? new List<FolderDetail>())
                {
                    log.Add(folder.convertToChangeLogItem());
                    folders.Enqueue(folder.resource_id);
                }
                foreach (FileDetail file in response.files ?? new List<FileDetail>())
                {
                    log.Add(file.convertToChangeLogItem());
                }
            }
            double since;
            double.TryParse(SharedStack.GlobalSettings.Settings.GetSetting(SharedStack.GlobalSettings.Settings.SettingKey.LastSyncSuccessTime).value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out since);
            log.AddRange(getSyncChangeLog(since).Where(item => item.current_state == ResourceStatus.deleted));
            return log;
        }

        /// <summary>
        /// The changes after lastCheck (server microtime), oldest first, fetched page by page.
        /// </summary>
        public ChangeLog getSyncChangeLog(double lastCheck)
        {
            ChangeLog log = new ChangeLog();
            while (true)
            {
                SyncChangesResponse response = execute(new SyncChangesRequest(lastCheck, SYNC_CHANGES_PAGE));
                if (response.events != null)
                {
                    log.AddRange(response.events);
                }
                if (response.events == null || response.events.Count < SYNC_CHANGES_PAGE || response.microtime <= lastCheck)
                {
                    return log;
                }
                lastCheck = response.microtime;
            }
        }

        public virtual void Dispose()
        {
            tryCancelAsyncDownload();
        }
    }
}
