/*
 * Wraps the list of per-file results returned for a store-version call.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FileStoreVersionResponse
    {
        public List<FileStoreVersionResponseItem> files { get; set; }
    }
}
