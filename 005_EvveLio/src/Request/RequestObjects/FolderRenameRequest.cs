/*
 * Builds the folder rename call in the same way as FileRenameRequest. Each item pairs a folder
 * resource id with its new name, and the request adds the dataset, a sync flag and a separator.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class FolderRenameRequest : RequestParams<FolderRenameResponse>
    {
        internal override string endPoint { get { return "folder/rename"; } }
        public List<FolderRenameRequestItem> folders { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public DataSet dataset { get; set; }
        public bool register_sync { get; set; }


        public string directory_separator { get; set; }

        public FolderRenameRequest(List<FolderRenameRequestItem> folders, DataSet dataset)
        {
            this.dataset = dataset;
            // True only when the dataset is DataSet.sync; any other dataset leaves sync
            // registration off.
            this.register_sync = dataset == DataSet.sync;
            this.folders = folders;
            // Fixed to one backslash regardless of platform, as in FileRenameRequest.
            this.directory_separator = "\\";
        }

    }

    public class FolderRenameRequestItem
    {
        public string resource_id { get; set; }
        public string folder_name { get; set; }

        public FolderRenameRequestItem(string resourceId, string newName)
        {
            this.resource_id = resourceId;
            this.folder_name = newName;
        }
    }

}
