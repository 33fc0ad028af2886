/*
 * Receives folder removal results: per folder its resource id, operation result, error and server
 * time, plus a batch-level flag telling whether a sync event was registered.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FolderRemoveResponse
    {
        public List<FolderRemoveResponseItem> folders { get; set; }
        public bool sync_event_registered { get; set; }
    }

    public class FolderRemoveResponseItem
    {
        public string resource_id { get; set; }
        public OperationResult operation_result { get; set; }

        public Error error { get; set; }
        public long servertime { get; set; }
    }
}
