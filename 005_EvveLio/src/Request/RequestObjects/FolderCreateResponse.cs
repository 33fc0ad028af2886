/*
 * Receives per-path folder creation results: operation result, new resource id, parent resource,
 * error, folder name and a sync flag for each item.
 */
using System;
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FolderCreateResponse
    {
        public List<FolderCreateResponseItem> paths { get; set; }
    }
    public class FolderCreateResponseItem
    {
        String _path;
        public string path
        {
            get
            {
                return _path;
            }
            // Each slash is turned into a backslash on assignment, so "a/b/c" is stored as a\b\c.
            // Assigning null throws from Replace.
            set
            {
                _path = value.Replace('/', '\\');
            }
        }


        public OperationResult operation_result { get; set; }
        public string resource_id { get; set; }
        public string parent_resource { get; set; }
        public Error error { get; set; }
        public string folder_name { get; set; }
        public bool sync_event_registered { get; set; }
    }
}
