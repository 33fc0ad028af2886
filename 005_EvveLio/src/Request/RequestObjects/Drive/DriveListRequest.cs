/*
 * Requests drive/list with an empty payload. The response lists drives with unique id, name and
 * licenced flag, plus max_external.
 */
using System.Collections.Generic;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects.Drive
{
    public class ExternalDriveListRequest : RequestParams<ExternalDriveListResponse>
    {
        override internal string endPoint { get { return "drive/list"; } }
    }

    public class ExternalDriveListResponse
    {
        public List<ExternalDriveListResponseItem> drives { get; set; }
        public long max_external { get; set; }

    }
    public class ExternalDriveListResponseItem
    {
        public string unique_id { get; set; }
        public string name { get; set; }
        public bool licenced { get; set; }
    }
}
