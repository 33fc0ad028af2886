/*
 * Polls device/poll with the caller's app version; the response reports connecting_ip and last_ip.
 */
using EvveLio.Request;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class DevicePollRequest : RequestParams<DevicePollResponse>
    {
        override internal string endPoint { get { return "device/poll"; } }

        public string app_version { get; set; }

        public DevicePollRequest(string appVersion)
        {
            this.app_version = appVersion;
        }
    }

    public class DevicePollResponse
    {
        public string connecting_ip { get; set; }
        public string last_ip { get; set; }
    }
}
