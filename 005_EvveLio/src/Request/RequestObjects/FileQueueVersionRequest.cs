/*
 * Queues new file versions at version/queue for either the backup or the sync dataset. The request
 * also carries a constant provider of GCS, which Newtonsoft serializes because it is a public
 * get-only property, and sets register_sync only for the sync dataset. Before sending, each item
 * turns an empty backup id, previous checksum or previous sighash into null, and an empty bucket
 * into unknown. Each response item returns its ikey, mtime, resource id, assigned version number,
 * result and error.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects
{
    public class FileQueueVersionRequest : RequestParams<FileQueueVersionResponse>
    {
        override internal string endPoint { get { return "version/queue"; } }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DataSet dataset { get; set; }
        public List<FileQueueVersionRequestItem> files { get; set; }
        public bool register_sync { get; set; }

        public string provider
        {
            get
            {
                return "GCS";
            }
        }

        //make request to either backup or sync the given files, based on dataset provided.
        public FileQueueVersionRequest(List<FileQueueVersionRequestItem> files, DataSet dataset)
            : base()
        {
            this.dataset = dataset;
            this.files = files;
            this.infiniteRetryOnWebException = true;
            // True only for DataSet.sync; every other dataset sends false.
            this.register_sync = dataset == DataSet.sync;
        }

    }

    public class FileQueueVersionRequestItem
    {
        public string ikey { get; set; }
        public string resource_id { get; set; }
        public string delta_checksum { get; set; }
        public string delta_sighash { get; set; }
        public long delta_size { get; set; }
        public string from_checksum { get; set; }
        public string from_sighash { get; set; }
        public long size { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }
        public string backup_id { get; set; }
        public string upload_bucket { get; set; }
        public string upload_provider { get; set; }

        /// <summary>
        /// Positional order differs from field order: after the old checksum and sighash come size
        /// and then deltaSize, then the new checksum and sighash. Since both sizes are long,
        /// swapped arguments still compile.
        /// </summary>
        public FileQueueVersionRequestItem(string ikey, string resourceId, string deltaChecksum, string deltaSighash, string oldChecksum, string oldSighash, long size, long deltaSize, string checksum, string sighash, string backupId, string uploadBucket)
        {
            this.ikey = ikey;
            this.resource_id = resourceId;
            this.delta_checksum = deltaChecksum;
            this.delta_sighash = deltaSighash;
            this.size = size;
            this.checksum = checksum;
            this.sighash = sighash;
            // Empty strings become null so the JSON sends null rather than an empty string;
            // delta_checksum and delta_sighash are passed through unchanged.
            this.backup_id = string.IsNullOrEmpty(backupId) ? null : backupId;
            this.from_checksum = string.IsNullOrEmpty(oldChecksum) ? null : oldChecksum;
            this.from_sighash = string.IsNullOrEmpty(oldSighash) ? null : oldSighash;
            this.delta_size = deltaSize;
            if (string.IsNullOrEmpty(uploadBucket))
                this.upload_bucket = "unknown";
            else
                this.upload_bucket = uploadBucket;
            this.upload_provider = "GCS";
        }
    }

    public class FileQueueVersionResponse
    {
        public List<FileQueueVersionResponseItem> files { get; set; }
    }

    public class FileQueueVersionResponseItem
    {
        public string ikey { get; set; }
        public double mtime { get; set; }
        public OperationResult operation_result { get; set; }
        public string resource_id { get; set; }
        public long version_number { get; set; }
        public Error error { get; set; }
    }
}
