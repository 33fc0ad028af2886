/*
 * Requests device/usage, also logged to the LICENCE file. The response returns backup file, folder
 * and byte counts and, unlike AccountUsageResponse, a sync folder count as well.
 */
using EvveLio.Request;
using MPCBClient.Utilities;

namespace EvveLio.Request.RequestObjects
{
    public class DeviceUsageRequest : RequestParams<DeviceUsageResponse>
    {
        override internal string endPoint { get { return "device/usage"; } }
        override internal LoggerM.LogFile AdditionalLogFile { get { return LoggerM.LogFile.LICENCE; } }
    }

    public class DeviceUsageResponse
    {
        public long backup_files_stored { get; set; }
        public long backup_folders_stored { get; set; }
        public long backup_bytes_stored { get; set; }

        public long sync_files_stored { get; set; }
        public long sync_folders_stored { get; set; }
        public long sync_bytes_stored { get; set; }
    }

}
