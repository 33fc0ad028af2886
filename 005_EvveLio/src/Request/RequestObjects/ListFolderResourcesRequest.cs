/*
 * Lists the contents of one folder. The request names a folder id and has three flags, for detail
 * and for leaving out files or folders. The response returns separate FolderDetail and FileDetail
 * lists.
 */
using System;
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class ListFolderResourcesRequest : RequestParams<ListFolderResourcesResponse>
    {
        internal override string endPoint { get { return "folder/resources"; } }

        public string folder_id { get; set; }
        public bool include_detail { get; set; }
        public bool exclude_files { get; set; }
        public bool exclude_folders { get; set; }

        /// <summary>
        /// Only the folder id is set here; the three flags stay false until the caller sets them.
        /// </summary>
        public ListFolderResourcesRequest(String folderId)
        {
            this.folder_id = folderId;
        }
    }

    public class ListFolderResourcesResponse
    {
        public List<FolderDetail> folders { get; set; }
        public List<FileDetail> files { get; set; }
    }
}
