/*
 * Holds the credentials block that execute serializes to JSON and sends URL-encoded as the
 * credentials form field. Property names become the JSON keys, and secret carries the per-request
 * MD5 signature built in execute.
 */
using Newtonsoft.Json;

namespace EvveLio.Request
{
    public class Auth
    {
        public string token { get; set; }
        public string secret { get; set; }
        public long app_time { get; set; }
        public string app_version { get; set; }
        public string app_key { get; set; }

        public Auth(string token, string secret, long app_time, string app_version, string app_key)
        {
            this.token = token;
            this.secret = secret;
            this.app_time = app_time;
            this.app_version = app_version;
            this.app_key = app_key;
        }
    }
}
