/*
 * Reports a backup's progress: its id, a state written as the enum name, a percent, a comment, and
 * counts of added and changed files and folders.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Reflection.Emit;

namespace EvveLio.Request.RequestObjects
{
    public class SetBackupStateRequest : RequestParams<SetBackupStateResponse>
    {
        internal override string endPoint { get { return "backup/state"; } }

        public string backup_id { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public BackupStatus state { get; set; }
        public int percent { get; set; }
        public string comment { get; set; }
        public long added_files { get; set; }

        public long added_folders { get; set; }

        public long changed_files { get; set; }

        public long changed_folders { get; set; }

        /// <summary>
        /// Copies each argument straight into its property. percent is an int with no range check.
        /// The four counts are longs, so large totals fit.
        /// </summary>
        public SetBackupStateRequest(string backupId, BackupStatus backupState, int percent, string comment, long addedFiles, long addedFolders, long changedFiles, long changedFolders)
        {
            this.backup_id = backupId;
            this.state = backupState;
            this.percent = percent;
            this.comment = comment;
            this.added_files = addedFiles;
            this.added_folders = addedFolders;
            this.changed_files = changedFiles;
            this.changed_folders = changedFolders;
        }
    }
}
