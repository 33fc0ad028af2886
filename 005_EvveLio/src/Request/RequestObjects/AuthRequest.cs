/*
 * Payload for auth/request carrying credentials, app key, a token secret, the device id and
 * partner id, plus an optional NewDevice description. AuthResponse returns a token, user id,
 * device id, server time and resolved partner id.
 */
using System;
using EvveLio.Request;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class AuthRequest : RequestParams<AuthResponse>
    {
        override internal string endPoint { get { return "auth/request"; } }

        public string username { get; set; }
        public string secret { get; set; }
        public string app_key { get; set; }
        public string token_secret { get; set; }
        public string device_id { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays null unless assigned, and Newtonsoft writes it
        /// as null by default.
        /// </summary>
        public NewDevice new_device { get; set; }
        public long partner_id { get; set; }

        public AuthRequest(string username, string secret, string app_key, string token_secret, string device_id, long partnerId)
        {
            this.username = username;
            this.secret = secret;
            this.app_key = app_key;
            this.token_secret = token_secret;
            this.device_id = device_id;
            this.partner_id = partnerId;
        }
    }

    public class NewDevice
    {
        public string device_name { get; set; }

        /// <summary>
        /// Sends device_type as its enum name instead of its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DeviceType device_type { get; set; }
        public string computer_identify { get; set; }
        public string mac_address { get; set; }
        public string motherboard_id { get; set; }
        public string app_version { get; set; }
        public string operating_system { get; set; }

        public NewDevice(string deviceName, DeviceType deviceType, string computerIdentify, string macAddress, string appVersion, string motherBoardId)
        {
            this.device_name = deviceName;
            this.device_type = deviceType;
            this.computer_identify = computerIdentify;
            this.mac_address = macAddress;
            this.app_version = appVersion;
            this.motherboard_id = motherBoardId;
            // operating_system is fixed to windows for every instance. The motherBoardId parameter
            // comes last, after appVersion.
            this.operating_system = "windows";
        }
    }

    public class AuthResponse
    {
        public string token { get; set; }
        public long user_id { get; set; }
        public string device_id { get; set; }
        public DateTime datetime { get; set; }
        public long resolved_partner_id { get; set; }
    }
}
