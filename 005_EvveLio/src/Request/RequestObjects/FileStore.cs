/*
 * Builds the file store call, which sends new files under a dataset. Each item carries an ikey,
 * name, parent resource, size, checksum, sighash, optional backup id and device path. The request
 * wraps the items and derives its sync flag from the dataset: true only for DataSet.sync.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class FileStoreRequest : RequestParams<FileStoreResponse>
    {
        internal override string endPoint { get { return "file/store"; } }


        [JsonConverter(typeof(StringEnumConverter))]
        public DataSet dataset { get; set; }
        public List<FileStoreItem> files { get; set; }
        public bool register_sync { get; set; }

        public FileStoreRequest(List<FileStoreItem> files, DataSet dataset)
        {
            this.files = files;
            // Sets the inherited infiniteRetryOnWebException flag to true, as
            // FileStoreVersionRequest and FolderCreateRequest also do.
            this.infiniteRetryOnWebException = true;
            this.dataset = dataset;
            this.register_sync = dataset == DataSet.sync;
        }
    }
    public class FileStoreItem
    {
        public string ikey { get; set; }
        public string file_name { get; set; }
        public string parent_resource { get; set; }
        public long size { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }
        public string backup_id { get; set; }
        public string device_path { get; set; }

        public FileStoreItem(string ikey, string file_name, string parent_resource, long size, String checksum, string sighash, string backup_id, string device_path)
        {
            this.ikey = ikey;
            this.file_name = file_name;
            this.parent_resource = parent_resource;
            this.size = size;
            this.checksum = checksum;
            this.sighash = sighash;
            // Empty backup ids are turned into null, so both "" and null reach the request as
            // null.
            this.backup_id = String.IsNullOrEmpty(backup_id) ? null : backup_id;
            this.device_path = device_path;
        }
    }
}
