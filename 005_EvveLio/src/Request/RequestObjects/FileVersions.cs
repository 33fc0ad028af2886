/*
 * Defines the versions lookup. The request sends a list of resource ids. The response returns, per
 * resource, a list of versions, each with a numeric version, checksum, sighash, creation time,
 * file name and size.
 */
using System;
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FileVersionsRequest : RequestParams<FileVersionsResponse>
    {
        internal override string endPoint { get { return "file/versions"; } }

        public List<string> resource_ids { get; set; }

        /// <summary>
        /// Keeps a reference to the caller's list; no copy is made, so later changes to that list
        /// show in the request.
        /// </summary>
        public FileVersionsRequest(List<string> resource_ids)
        {
            this.resource_ids = resource_ids;
        }
    }

    public class FileVersionsResponse
    {
        public List<ResourceVersions> resources { get; set; }

    }

    public class ResourceVersions
    {
        public string resource_id { get; set; }
        public List<ResourceVersion> versions { get; set; }

    }

    public class ResourceVersion
    {
        public long version { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }
        public DateTime created { get; set; }
        public string filename { get; set; }
        public long size { get; set; }
    }
}
