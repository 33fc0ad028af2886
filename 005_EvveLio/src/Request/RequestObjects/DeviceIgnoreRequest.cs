/*
 * Requests device/ignore with no payload fields and receives an array of resource ids.
 */
using EvveLio.Request;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    internal class DeviceIgnoreRequest : RequestParams<DeviceIgnoreResponse>
    {
        override internal string endPoint { get { return "device/ignore"; } }
    }

    public class DeviceIgnoreResponse
    {
        public string[] resource_ids { get; set; }
    }
}
