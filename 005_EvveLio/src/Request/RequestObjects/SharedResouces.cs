/*
 * Describes files and folders as the server lists them, and turns each one into a ChangeLogItem so
 * that listed resources can pass through the same change log code as sync events. Both conversions
 * set event_type to unknown, source_id to "0" and version to 0. Both derive microtime from the
 * modified time through ObjectUtils.Timestamp, and that is the value
 * ChangeLog.FilterToCurrentState compares.
 */
using EvveLio.Utilities;
using System;

namespace EvveLio.Request.RequestObjects
{
    public class FileDetail
    {
        public string resource_id { get; set; }
        public string parent_id { get; set; }
        public ResourceStatus state { get; set; }
        public string filename { get; set; }
        public DateTime modified { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }
        public long size { get; set; }
        public Error error { get; set; }

        /// <summary>
        /// A file keeps its checksum, size and state, and its filename becomes resource_name.
        /// </summary>
        public ChangeLogItem convertToChangeLogItem()
        {
            return new ChangeLogItem
            {
                event_time = this.modified,
                checksum = checksum,
                current_state = state,
                event_type = SyncEvent.unknown,
                file_size = size,
                microtime = ObjectUtils.Timestamp(this.modified),
                parent_resource = this.parent_id,
                resource_id = this.resource_id,
                resource_name = this.filename,
                resource_type = ResourceType.file,
                source_id = "0",
                version = 0
            };
        }
    }

    public class FolderDetail
    {
        public string resource_id { get; set; }
        public string parent_id { get; set; }
        public ResourceStatus state { get; set; }
        public string folder_name { get; set; }
        public DateTime modified { get; set; }
        public Error error { get; set; }

        /// <summary>
        /// Folders have no checksum or size, so these become an empty string and 0, and folder_name
        /// becomes resource_name.
        /// </summary>
        public ChangeLogItem convertToChangeLogItem()
        {
            return new ChangeLogItem
            {
                event_time = this.modified,
                checksum = "",
                current_state = state,
                event_type = SyncEvent.unknown,
                file_size = 0,
                microtime = ObjectUtils.Timestamp(this.modified),
                parent_resource = this.parent_id,
                resource_id = this.resource_id,
                resource_name = this.folder_name,
                resource_type = ResourceType.folder,
                source_id = "0",
                version = 0
            };
        }
    }
}
