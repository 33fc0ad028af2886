/*
 * Receives folder rename results: per folder its operation result, resource id and error, plus one
 * flag telling whether a sync event was registered. Unlike the file variant, no server time is
 * carried.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FolderRenameResponse
    {
        public List<FolderRenameResponseItem> folders { get; set; }
        public bool sync_event_registered { get; set; }
    }

    public class FolderRenameResponseItem
    {
        public OperationResult operation_result { get; set; }
        public string resource_id { get; set; }
        public Error error { get; set; }
    }

}
