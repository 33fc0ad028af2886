using System;
using System.Collections.Generic;
using EvveLio.Request.RequestObjects;

namespace SharedStack.RemoteData.FileManagement
{
    /// <summary>
    /// Maps the local paths of one dataset onto the server's folders under its root resource,
    /// making the missing ones, and remembers what it found for the life of its client.
    /// </summary>
    public class PathUtils : IDisposable
    {
        private readonly Dictionary<string, string> _folders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string _rootResourceId;

        /// <summary>How many folders getFolderResourceId had the server make.</summary>
        public int foldersCreated { get; private set; }

        /// <summary>
        /// A local folder's path under the dataset's root, as the server takes it: "C:\Users\Docs"
        /// stays, "/home/u/Docs" becomes "home\u\Docs".
        /// </summary>
        public static string serverPath(string localFolder)
        {
            return (localFolder ?? "").Replace('/', '\\').Trim('\\');
        }

        /// <summary>
        /// The server folder that holds a local folder's files, made (with any missing parents)
        /// the first time; null when the server made none.
        /// </summary>
        public string getFolderResourceId(EvveLio.Client client, string localFolder, string backupId)
        {
            string path = serverPath(localFolder);
            string id;
            if (path.Length == 0)
                return _rootResourceId;
            if (_folders.TryGetValue(path, out id))
                return id;
            List<FolderCreateRequestItem> request = new List<FolderCreateRequestItem> { new FolderCreateRequestItem(path, new List<SubFolder>()) };
            foreach (FolderCreateResponseItem item in client.createFolders(request, backupId))
            {
                if (item.operation_result == OperationResult.success)
                    foldersCreated++;
                if (!String.IsNullOrEmpty(item.resource_id) && item.path != null)
                    _folders[item.path.Trim('\\')] = item.resource_id;
            }
            _folders.TryGetValue(path, out id);
            return id;
        }

        public PathUtils(string rootResourceId, string deviceId, DataSet dataset)
        {
            _rootResourceId = rootResourceId;
        }

        public void Dispose()
        {
        }
    }
}
