/*
 * Builds the call that stores a new version of existing files. Each item names a resource id and
 * carries the new size, checksum and sighash, the checksum and sighash it changes from, delta
 * fields, a backup id and an upload bucket. The request wraps the items with the dataset, a sync
 * flag derived from it, and a fixed provider string.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class FileStoreVersionRequest : RequestParams<FileStoreVersionResponse>
    {
        internal override string endPoint { get { return "file/storeversion"; } }

        [JsonConverter(typeof(StringEnumConverter))]
        public DataSet dataset { get; set; }
        public List<FileStoreVersionRequestItem> files { get; set; }
        public bool register_sync { get; set; }

        /// <summary>
        /// Get-only and without a backing field, so every request reports the same literal. This is
        /// the same value each item puts in upload_provider.
        /// </summary>
        public string provider
        {
            get
            {
                return "GCS";
            }
        }

        public FileStoreVersionRequest(List<FileStoreVersionRequestItem> files, DataSet dataset)
        {
            this.dataset = dataset;
            this.files = files;
            // Like FileStoreRequest, sets the inherited infiniteRetryOnWebException flag to true.
            this.infiniteRetryOnWebException = true;
            this.register_sync = dataset == DataSet.sync;
        }
    }

    public class FileStoreVersionRequestItem
    {
        public string ikey { get; set; }
        public string resource_id { get; set; }
        public string delta_checksum { get; set; }
        public string delta_sighash { get; set; }
        public bool delta_upload { get; set; }
        public string from_checksum { get; set; }
        public string from_sighash { get; set; }
        public long size { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }
        public string backup_id { get; set; }
        public string upload_bucket { get; set; }
        public string upload_provider { get; set; }

        public FileStoreVersionRequestItem(string ikey, string resourceId, bool deltaUpload, String deltaChecksum, String deltaSighash, string oldChecksum, string oldSighash, long size, string checksum, string sighash, string backupId, string uploadBucket)
        {
            this.ikey = ikey;
            this.resource_id = resourceId;
            // The delta checksum and sighash are stored as given, empty strings included, unlike
            // the normalised fields below.
            this.delta_checksum = deltaChecksum;
            this.delta_sighash = deltaSighash;
            this.delta_upload = deltaUpload;
            this.size = size;
            this.checksum = checksum;
            this.sighash = sighash;
            // Empty strings for the backup id and for the old checksum and sighash become null.
            // For example, an empty oldChecksum is sent as null, not "".
            this.backup_id = String.IsNullOrEmpty(backupId) ? null : backupId;
            this.from_checksum = String.IsNullOrEmpty(oldChecksum) ? null : oldChecksum;
            this.from_sighash = String.IsNullOrEmpty(oldSighash) ? null : oldSighash;

            // A missing bucket becomes the literal "unknown" rather than null: null or "" gives
            // "unknown", while a real bucket name is kept.
            if (String.IsNullOrEmpty(uploadBucket))
            {
                upload_bucket = "unknown";
            }
            else
            {
                upload_bucket = uploadBucket;
            }

            this.upload_provider = "GCS";
        }
    }

}
