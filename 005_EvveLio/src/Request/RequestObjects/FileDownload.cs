/*
 * Defines the file download call. The request carries a list of resource ids under its fixed
 * endpoint path. The response returns one item per link, with its expiry, checksum, size and a
 * per-item error.
 */
using System;
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FileDownloadRequest : RequestParams<FileDownloadResponse>
    {
        internal override string endPoint { get { return "file/download"; } }
        public List<string> resource_ids { get; set; }

    }

    public class FileDownloadResponse
    {
        public List<FileDownloadResponseItem> download_links { get; set; }
    }

    public class FileDownloadResponseItem
    {
        public string resource_id { get; set; }
        public string link { get; set; }
        public DateTime link_expiry { get; set; }
        public string checksum { get; set; }
        public long size { get; set; }
        public Error error { get; set; }
    }

}
