/*
 * Registers a device at device/create with its name and type, the type serialized as an enum name
 * string. The response only reports success.
 */
using EvveLio.Request;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class CreateDeviceRequest : RequestParams<CreateDeviceResponse>
    {
        override internal string endPoint { get { return "device/create"; } }
        public string device_name { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DeviceType device_type { get; set; }

        public CreateDeviceRequest(string device_name, DeviceType device_type)
        {
            this.device_name = device_name;
            this.device_type = device_type;
        }
    }

    public class CreateDeviceResponse{
      public bool success { get; set; }
    }
}
