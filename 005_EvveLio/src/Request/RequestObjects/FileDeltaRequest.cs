/*
 * Sends resource ids with checksum and sighash to file/delta. Each response item gives a download
 * link with its expiry, checksum and size, plus its own Error.
 */
using System;
using System.Collections.Generic;
using EvveLio.Request;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    /// <summary>
    /// Declared without an access modifier, so this request type is internal to the assembly.
    /// </summary>
    class FileDeltaRequest : RequestParams<FileDeltaResponse>
    {
        override internal string endPoint { get { return "file/delta"; } }

        public List<FileDeltaRequestItem> resources { get; set; }

        public FileDeltaRequest(List<FileDeltaRequestItem> deltaRequests)
        {
            this.resources = deltaRequests;

        }
    }

    public class FileDeltaRequestItem
    {
        public string resource_id { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }

        public FileDeltaRequestItem(string resourceId, string checksum, string sighash)
        {
            this.checksum = checksum;
            this.resource_id = resourceId;
            this.sighash = sighash;
        }
    }

    public class FileDeltaResponse
    {
        public List<FileDeltaResponseItem> download_links { get; set; }
    }

    public class FileDeltaResponseItem
    {
        public string resource_id { get; set; }
        public string link { get; set; }
        public DateTime expiry { get; set; }
        public string checksum { get; set; }
        public long size { get; set; }
        /// <summary>
        /// Each item carries its own Error alongside the link fields.
        /// </summary>
        public Error error { get; set; }
    }
}
