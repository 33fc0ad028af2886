/*
 * Updates the device name and type at device/update. Unlike CreateDeviceRequest, it also sends
 * app_version, which is taken from RequestConfig.APP_VERSION at construction rather than from a
 * parameter.
 */
using Newtonsoft.Json;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects
{
    public class DeviceUpdateRequest : RequestParams<DeviceUpdateResponse>
    {
        override internal string endPoint { get { return "device/update"; } }

        public string device_name { get; set; }

        /// <summary>
        /// Serialized as the enum name through StringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DeviceType device_type { get; set; }
        public string app_version { get; set; }

        public DeviceUpdateRequest(string device_name, DeviceType device_type)
        {
            this.device_name = device_name;
            this.device_type = device_type;
            this.app_version = RequestConfig.APP_VERSION;
        }
    }

    public class DeviceUpdateResponse
    {
        public bool success { get; set; }
    }
}
