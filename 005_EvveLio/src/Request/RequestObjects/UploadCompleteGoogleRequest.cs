/*
 * Tells upload/gcomplete which uploads finished, each given by datakey, bucket, file size,
 * checksum, multipart flag and upload key. The response returns one OperationResult and Error per
 * datakey.
 */
using System.Collections.Generic;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects
{
    public class UploadCompleteGoogleRequest : RequestParams<UploadCompleteGoogleResponse>
    {
        override internal string endPoint { get { return "upload/gcomplete"; } }
        public List<UploadCompleteGoogleRequestItem> uploads { get; set; }

        public UploadCompleteGoogleRequest(List<UploadCompleteGoogleRequestItem> uploads)
        {
            this.uploads = uploads;
        }
    }

    public class UploadCompleteGoogleRequestItem
    {
        public string datakey { get; set; }
        public string bucket { get; set; }
        public long filesize { get; set; }
        public string checksum { get; set; }
        public bool multipart { get; set; }
        public string upload_key { get; set; }

        /// <summary>
        /// fileSize is sent under the lowercase filesize key and uploadKey under upload_key.
        /// ResumableUploadUrl from file/startupload carries matching upload_key and bucket fields.
        /// </summary>
        public UploadCompleteGoogleRequestItem(string datakey, string bucket, long fileSize, string checksum, bool multipart, string uploadKey)
        {
            this.datakey = datakey;
            this.bucket = bucket;
            this.filesize = fileSize;
            this.checksum = checksum;
            this.multipart = multipart;
            this.upload_key = uploadKey;
        }
    }

    public class UploadCompleteGoogleResponse
    {
        public List<UploadCompleteGoogleResponseItem> upload_results { get; set; }
    }

    /// <summary>
    /// Each result is keyed by datakey, so it can be matched to the request item that has the same
    /// datakey.
    /// </summary>
    public class UploadCompleteGoogleResponseItem
    {
        public string datakey { get; set; }
        public OperationResult operation_result { get; set; }
        public Error error { get; set; }
    }
}
