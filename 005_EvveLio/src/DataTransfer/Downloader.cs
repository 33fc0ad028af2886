using System;
using System.Linq;
using System.IO;

using System.Net;
using System.ComponentModel;

using VSS;


namespace EvveLio.DataTransfer
{
    public class Downloader
    {
        StandardFile _fileAccessor;

 

        public Downloader()
        {
            _fileAccessor = new StandardFile();
        }

        /// <summary>
        /// Returns true only when the file ended up at detinationPath. The data is fetched to
        /// "&lt;path&gt;.TMP" first. An existing file is replaced only if the new copy's MD5
        /// matches newChecksum.
        /// </summary>
        public bool downloadFile(string requestUri, string detinationPath, string newChecksum)
        {
            using (WebClient client = new WebClient())
            {

                // Small bug fix: Some devices was failing to download the same file when that file was updated 
                // but keep the same path. It would cause conflict because the client still have cache locally.
                // So just disable the local cache to prevent this problem. 
                client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

                // A null proxy makes the request go directly, not through any system proxy.
                client.Proxy = null;

                Uri uri = new Uri(requestUri);

                string fileTempPath = detinationPath + ".TMP";

                /**
                 * Connection Management Setup:
                 * This is important or it will fail when too many connections/commands are reported to server.
                 * [1] ServicePointManager.MaxServicePointIdleTime - when Downloader call SP.MaxServicePointIdleTime to change this default value (100sec) to shorter, the connection will not keep so long then release. Target is to decrease dormant connections as much as possible.
                 * [2] ServicePointManager.SecurityProtocol - when Downloader wants to implement SSL, enable this function as well. ssl and http are all functioning well.
                 * [4] ServicePoint ConnectionLimit - assign limit per ServicePoint. 8 and 32 are all fine.
                 * [5] Expect-100-Continue - disable 100-continue through ServicePoint.
                 */
                ServicePointManager.MaxServicePointIdleTime = 10000;
                // ServicePointManager settings are process-wide. This also replaces whatever
                // protocols other code had enabled with TLS 1.2 only.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // The idle time above is in milliseconds, so 10000 is 10 seconds. FindServicePoint
                // returns the shared point for this host, so the limit of 32 applies to every
                // request to it.
                ServicePoint p = ServicePointManager.FindServicePoint(uri);
                p.Expect100Continue = false;
                p.ConnectionLimit = 32;

                if (File.Exists(detinationPath) == false)
                {
                    try
                    {
                        // New code to secure every downloaded file into a 
                        // secure temp folder irst before moving/overwriting
                        // the original file
                        string dir = Path.GetDirectoryName(fileTempPath);
                        if (!Directory.Exists(fileTempPath))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        // A brand-new file is moved into place without any checksum check.
                        client.DownloadFile(uri, fileTempPath);
                        File.Move(fileTempPath, detinationPath);
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    return true;
                }
                else // The file already exists, we dont want to delete the old/local one until we check checksum on new file.
                {
                    try
                    {

                        // The local file is left untouched until the downloaded copy is verified.
                        client.DownloadFile(uri, fileTempPath);

                        string newFileChecksum = FileManager.getMD5FromFile(fileTempPath, _fileAccessor);
                        // getMD5FromFile returns lowercase hex and the comparison is
                        // case-sensitive, so newChecksum must also be lowercase hex. A failed hash
                        // gives "" and counts as a mismatch.
                        if (newFileChecksum == newChecksum)
                        {
                            // File.Replace keeps the old file as ".conflict" during the swap; that
                            // backup is deleted straight after.
                            File.Replace(fileTempPath, detinationPath, detinationPath + ".conflict");
                            File.Delete(detinationPath + ".conflict");
                        }
                        else
                        {
                            // On a mismatch the original stays as it was and the temp copy is
                            // discarded.
                            File.Delete(fileTempPath);
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Works only when newFilePath already exists. The downloaded data goes to a random cache
        /// file and is handed to RDiffHelper.patchFile together with newCheckSum, and its result is
        /// returned. It also returns false when the target is missing or in use.
        /// </summary>
        public bool downloadAndPatch(string requestUri, string checksum, byte[] signature, string newFilePath, string newCheckSum)
        {
            using (WebClient client = new WebClient())
            {
                client.Proxy = null;
                if (string.IsNullOrEmpty(checksum))
                {
                    checksum = FileManager.getMD5FromFile(newFilePath, _fileAccessor);
                }

                Uri uri = new Uri(requestUri);

                ServicePoint p = ServicePointManager.FindServicePoint(uri);
                p.Expect100Continue = false;

                if (File.Exists(newFilePath))
                {
                    // The random name lives under the working directory's cache, so setWorkingDir
                    // must have been called first.
                    string tempFileName = FileManager.getRandomFileName();

                    try
                    {
                        try
                        {
                            client.DownloadFile(uri, tempFileName);
                        }
                        catch (Exception e)
                        {
                            MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.CORE);
                            return false;
                        }

                        if (!FileInUse(newFilePath))
                        {
                            // Completed final download. Lets verify the MD5.
                            try
                            {
                                return RDiffHelper.patchFile(newFilePath, tempFileName, newCheckSum);
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        if (File.Exists(tempFileName))
                        {
                            try
                            {
                                File.Delete(tempFileName);
                            }
                            catch { }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Any failure to open the file is treated as "in use". Because FileMode.OpenOrCreate is
        /// used, a missing path is created as an empty file.
        /// </summary>
        private bool FileInUse(string path)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
                {
                }

                return false;
            } catch (Exception e)
            {
                if (e.Message.Contains("The process cannot access the file"))
                {
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }

        
        #region Extra popular download methods
        // Extra functions to make downloader popular!
        public event DownloadProgressChangedEventHandler progressChanged;
        public event AsyncCompletedEventHandler downloadComplete;
        private WebClient activeAsyncClient;

        /// <summary>
        /// A true result only means the download was started. The outcome arrives through
        /// downloadComplete.
        /// </summary>
        public bool downloadFileAsync(string requestUri, string destinationPath, object userState)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Small bug fix: Some devices was failing to download the same file when that file was updated 
                    // but keep the same path. It would cause conflict because the client still have cache locally.
                    // So just disable the local cache to prevent this problem. 
                    client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

                    // Only the most recently started client is kept, so cancelDownloads can stop
                    // only that one.
                    activeAsyncClient = client;
                    client.Proxy = null;
                    Uri uri = new Uri(requestUri);
                    string fileTempPath = destinationPath + ".TMP";

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    ServicePoint p = ServicePointManager.FindServicePoint(uri);
                    p.Expect100Continue = false;
                    p.ConnectionLimit = 32;

                    // The data goes to the temp file first; only a complete download replaces the
                    // original, before the completion is handed on.
                    client.DownloadFileCompleted += (sender, e) =>
                    {
                        try
                        {
                            if (e.Error != null || e.Cancelled)
                                File.Delete(fileTempPath);
                            else if (File.Exists(destinationPath))
                                File.Replace(fileTempPath, destinationPath, null);
                            else
                                File.Move(fileTempPath, destinationPath);
                        }
                        catch (Exception ex)
                        {
                            MPCBClient.Utilities.LoggerM.logException(ex, MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                        }
                    };
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);

                    // If the directory cannot be created, this only logs it and still starts the
                    // download. The failure then shows up as e.Error in the completion event.
                    try
                    {
                        // New code to secure every downloaded file into a 
                        // secure temp folder irst before moving/overwriting
                        // the original file
                        string dir = Path.GetDirectoryName(destinationPath);
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                    }
                    catch (Exception e)
                    {
                        MPCBClient.Utilities.LoggerM.logMessage("Downloader failed to create directory for (" + destinationPath + ") from: (" + requestUri + ")", MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                        MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                    }

                    // The request URI is parsed again here, even though it was already parsed into
                    // uri.
                    client.DownloadFileAsync(new Uri(requestUri), fileTempPath, userState);
                }
            }
            catch (Exception e)
            {
                MPCBClient.Utilities.LoggerM.logMessage("Downloader failed to download file (" + destinationPath + ") from: (" + requestUri + ")", MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                return false;
            }

            return true;
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (progressChanged != null)
            {
                progressChanged(this, e);
            }
        }

        /// <summary>
        /// downloadComplete is raised for errors and cancellations too, so subscribers must check
        /// e.Error and e.Cancelled themselves.
        /// </summary>
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    MPCBClient.Utilities.LoggerM.logException(e.Error, MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                }
                if (e.Cancelled) // Do nothing if cancelled...
                {
                    MPCBClient.Utilities.LoggerM.logMessage("Download cancelled", MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                }
             }
            catch (Exception)
            {
            }

            if (downloadComplete != null)
            {
                downloadComplete(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Exceptions are swallowed. This includes the case where no async download has been
        /// started and activeAsyncClient is still null.
        /// </summary>
        internal void cancelDownloads()
        {
            try
            {
                activeAsyncClient.CancelAsync();
            } catch (Exception)
            {
            }
        }

        
    }
}
