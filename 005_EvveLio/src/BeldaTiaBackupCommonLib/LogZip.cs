using System;
using System.IO;
using System.IO.Compression;
using EvveLio.DataTransfer;
using EvveLio.Request.RequestObjects;
using RalraRex;
using RalraRex.Push;
using RalraRex.Utilities;

namespace BeldaTiaBackupCommonLib
{
    /// <summary>
    /// Sends the log folder, zipped, to the log bucket when a log request arrives.
    /// </summary>
    public static class LogZip
    {
        public static bool sendLogs(LogRequestMessage request)
        {
            string zip = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                ALTANIXClient client = new ALTANIXClient(SystemInfo.getResourceDir(), DataSet.none, true);
                UploadCredentialsResponse bucket = new UploadCredentialsRequest().execute(client.accessToken, client.tokenSecret, client.userId).result;
                ZipFile.CreateFromDirectory(Path.Combine(SystemInfo.getResourceDir(), "logs"), zip);
                return LogUploader.uploadLogsToS3(zip, bucket.upload_bucket, client.userId.ToString(), client.deviceId, bucket.key_id, bucket.secret_key);
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
                return false;
            }
            finally
            {
                File.Delete(zip);
            }
        }
    }
}

