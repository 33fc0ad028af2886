/*
 * Receives rename results: per resource its operation result, error and server time, plus a
 * batch-wide flag telling whether a sync event was registered.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FileRenameResponse
    {
        public List<FileRenameResponseItem> files { get; set; }
        public bool sync_event_registered { get; set; }

    }

    public class FileRenameResponseItem
    {
        public OperationResult operation_result { get; set; }
        public string resource_id { get; set; }
        public Error error { get; set; }
        public long servertime { get; set; }
    }
}
