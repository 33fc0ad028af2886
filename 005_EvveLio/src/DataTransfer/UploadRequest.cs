/*
 * Describes one upload target: a signed or resumable URL, its key, bucket and expiry, an optional
 * checksum, and a pause handle and state that exist only at run time. Two factory methods build it
 * from two server response shapes, and Uploader reads Url, Checksum, IsResumableUrl and
 * AttemptResume.
 */
using System;
using EvveLio.Request;
using Newtonsoft.Json;
using EvveLio.Request.RequestObjects;

using EvveLio.Request.RequestObjects.File;


namespace EvveLio.DataTransfer
{
    public class UploadRequest
    {
        public string Url { get; set; }
        public string UploadKey { get; set; }
        public string Bucket { get; set; }
        public DateTime UrlExpiry { get; set; }
        public bool IsResumableUrl { get; set; }
        public bool AttemptResume { get; set; }

        /// <summary>
        /// Kept out of JSON so that a serialized request carries only the URL data.
        /// </summary>
        [JsonIgnore]
        public System.Threading.WaitHandle PauseHandle { get; set; }

        [JsonIgnore]
        public object UserState { get; set; }

        public string Checksum { get; set; }

        public static UploadRequest fromDataCheckItem(FileDataCheckResponseItem item)
        {
            try
            {
                // Expiry is set to three days from now rather than read from the item.
                return new UploadRequest()
                {
                    Url = item.signed_url,
                    UploadKey = item.signed.key,
                    UrlExpiry = DateTime.UtcNow.AddDays(3),
                    Bucket = item.signed.bucket,
                    IsResumableUrl = false
                };
            }
            catch (Exception e)
            {
                // Any failure while building, such as a missing signed part, is logged along with
                // the whole item as JSON and then rethrown.
                MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.FILE_ACCESS_ERRORS);
                MPCBClient.Utilities.LoggerM.logMessage(JsonConvert.SerializeObject(item), MPCBClient.Utilities.LoggerM.LogFile.FILE_ACCESS_ERRORS);
                throw;
            }
        }

        public static UploadRequest fromResumeableUploadItem(ResumableUploadUrl item)
        {
            // Expiry is now plus url_lifetime seconds, e.g. 3600 gives one hour; marking it
            // resumable lets Uploader ask the server for its offset.
            return new UploadRequest()
            {
                Url = item.upload_url,
                UrlExpiry = DateTime.UtcNow.AddSeconds(item.url_lifetime),
                Bucket = item.bucket,
                IsResumableUrl = true,
                UploadKey = item.upload_key
            };
        }
    }

    /// <summary>
    /// Raised by Uploader when the server's error body reports a bad digest, so callers can tell a
    /// checksum mismatch apart from other failures.
    /// </summary>
    public class ContentMD5Exception : Exception
    {
        public ContentMD5Exception(string message) : base(message) { }
    }
}
