/*
 * Describes an external drive to drive/create by unique id, name, model, partition count and
 * capacity. All of these are set through properties, since the constructor takes no arguments. The
 * response returns a numeric drive_id.
 */
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects.Drive
{
    public class ExternalDriveCreateRequest : RequestParams<ExternalDriveCreateResponse>
    {
        override internal string endPoint { get { return "drive/create"; } }

        public string unique_id { get; set; }
        public string name { get; set; }
        public string model { get; set; }
        public int partitions { get; set; }
        public long capacity { get; set; }

        public ExternalDriveCreateRequest()
        {
        }
    }

    public class ExternalDriveCreateResponse
    {
        public long drive_id { get; set;  }
    }
}
