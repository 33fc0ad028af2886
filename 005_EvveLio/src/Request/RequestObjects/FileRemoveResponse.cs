/*
 * Receives removal results: per resource its operation result, error and server time, plus one
 * batch flag telling whether a sync event was registered.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FileRemoveResponse
    {
        public List<FileRemoveResponseItem> files { get; set; }
        public bool sync_event_registered { get; set; }
    }

    public class FileRemoveResponseItem
    {
        public string resource_id { get; set; }
        public OperationResult operation_result { get; set; }
        public Error error { get; set; }
        public long servertime { get; set; }
    }
}
