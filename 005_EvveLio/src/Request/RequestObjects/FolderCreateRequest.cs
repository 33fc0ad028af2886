/*
 * Builds the folder creation call. Each item pairs a path string with a tree of SubFolder nodes,
 * and each node can hold child nodes in its own folders list, so a whole nested structure under
 * one path fits in one item. The request adds the dataset, a sync flag derived from it, the
 * platform separator and an optional backup id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.IO;

namespace EvveLio.Request.RequestObjects
{
    public class FolderCreateRequest : RequestParams<FolderCreateResponse>
    {
        internal override string endPoint { get { return "folder/create"; } }

        public string directory_separator { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public DataSet dataset { get; set; }

        public List<FolderCreateRequestItem> paths { get; set; }

        public bool register_sync { get; set; }

        public string backup_id { get; set; }

        public FolderCreateRequest(DataSet dataset, List<FolderCreateRequestItem> folderCreateRequestItems, String backupId)
        {
            this.dataset = dataset;
            this.paths = folderCreateRequestItems;
            // Path.DirectorySeparatorChar gives a backslash on Windows and a slash on Unix-like
            // systems, whereas the rename requests hard-code a backslash.
            this.directory_separator = Path.DirectorySeparatorChar.ToString();
            this.infiniteRetryOnWebException = true;
            this.register_sync = dataset == DataSet.sync;
            // An empty backup id becomes null, matching the store requests.
            backup_id = String.IsNullOrEmpty(backupId) ? null : backupId;
        }
    }

    public class FolderCreateRequestItem
    {
        public string path { get; set; }
        public List<SubFolder> folders { get; set; }

        public FolderCreateRequestItem(string knownPath, List<SubFolder> subFoldersToCreate)
        {
            this.path = knownPath;
            this.folders = subFoldersToCreate;
        }
    }

    public class SubFolder
    {
        public string folder_name { get; set; }
        public List<SubFolder> folders { get; set; }

        public SubFolder(string folderName)
        {
            this.folder_name = folderName;
            // Each node starts with an empty child list, so children can be added through
            // folders.Add without a null check.
            this.folders = new List<SubFolder>();
        }
    }
}
