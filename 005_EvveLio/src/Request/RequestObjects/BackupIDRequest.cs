/*
 * Asks backup/id for a backup id of the given BackupType, which StringEnumConverter sends as the
 * enum name; the response returns the id as a string.
 */
using EvveLio.Request;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class BackupIDRequest : RequestParams<BackupIDResponse>
    {
        override internal string endPoint { get { return "backup/id"; } }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BackupType backup_type { get; set; }

        public BackupIDRequest(BackupType backup_type)
        {
            this.backup_type = backup_type;
        }
    }

    public class BackupIDResponse
    {
        public string backup_id { get; set; }
    }
}
