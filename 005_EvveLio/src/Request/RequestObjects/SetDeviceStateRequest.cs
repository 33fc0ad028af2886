/*
 * Sends a device state, written as the enum name, to its endpoint. The response type parameter is
 * SetBackupStateResponse, the same empty reply that the backup state call uses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvveLio.Request.RequestObjects
{
    public class SetDeviceStateRequest : RequestParams<SetBackupStateResponse>
    {
        internal override string endPoint { get { return "device/state"; } }

        [JsonConverter(typeof(StringEnumConverter))]
        public DeviceStatus device_state { get; set; }

        public SetDeviceStateRequest(DeviceStatus device_state)
        {
            this.device_state = device_state;
        }
    }
}
