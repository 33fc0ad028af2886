/*
 * Starts a backup by sending its id and a type, written as the enum name. The reply carries a
 * success flag and a backup id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvveLio.Request.RequestObjects
{
    public class InitiateBackupRequest : RequestParams<InitiateBackupResponse>
    {
        internal override string endPoint { get { return "backup/initiate"; } }

        public string backup_id { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public BackupType backup_type { get; set; }

        /// <summary>
        /// Unlike FileStoreItem, the backup id is sent as given, so an empty string stays empty.
        /// </summary>
        public InitiateBackupRequest(string backup_id, BackupType backup_type)
        {
            this.backup_id = backup_id;
            this.backup_type = backup_type;
        }
    }
}
