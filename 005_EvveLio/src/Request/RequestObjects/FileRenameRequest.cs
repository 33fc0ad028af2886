/*
 * Builds the file rename call. Each item pairs a resource id with its new file name, and the
 * request adds the dataset, a sync flag and a separator string.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class FileRenameRequest : RequestParams<FileRenameResponse>
    {
        internal override string endPoint { get { return "file/rename"; } }
        public List<FileRenameRequestItem> files { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public DataSet dataset { get; set; }

        public bool register_sync { get; set; }

        public string directory_separator { get; set; }

        public FileRenameRequest(List<FileRenameRequestItem> files, DataSet dataset)
        {
            this.dataset = dataset;
            // register_sync follows the dataset: DataSet.sync gives true, and any other dataset
            // gives false.
            this.register_sync = dataset == DataSet.sync;
            this.files = files;
            // The separator is fixed to a single backslash whatever the platform, unlike
            // FolderCreateRequest, which uses Path.DirectorySeparatorChar.
            this.directory_separator = "\\";
        }

    }

    public class FileRenameRequestItem
    {
        public string resource_id { get; set; }
        public string file_name { get; set; }

        public FileRenameRequestItem(string resourceId, string newName)
        {
            this.resource_id = resourceId;
            this.file_name = newName;
        }
    }

}
