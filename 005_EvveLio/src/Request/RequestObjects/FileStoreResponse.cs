/*
 * Wraps the list of per-file results returned for a file store call.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FileStoreResponse
    {
        public List<FileStoreResponseItem> files { get; set; }
    }
}
