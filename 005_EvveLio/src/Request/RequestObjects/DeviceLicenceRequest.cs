/*
 * Requests device/licence, also logged to the LICENCE file. The response gives the device's
 * licence id, type, display text and expiry, an expired flag, allocated and remaining space,
 * unlimited and primary-device flags, powered_by, and the trial file limit and delay.
 */
using System;
using EvveLio.Request;
using MPCBClient.Utilities;

namespace EvveLio.Request.RequestObjects
{
    public class DeviceLicenceRequest : RequestParams<DeviceLicenceResponse>
    {
        override internal string endPoint { get { return "device/licence"; } }
        override internal LoggerM.LogFile AdditionalLogFile { get { return LoggerM.LogFile.LICENCE; } }
    }

    public class DeviceLicenceResponse
    {
        public string licence_id { get; set; }
        public DateTime expiry_date { get; set; }
        public bool expired { get; set; }
        public long space_allocated { get; set; }
        public long space_remaining { get; set; }
        public string licence_type { get; set; }
        public string licence_display { get; set; }
        public bool unlimited { get; set; }
        public bool primary_device { get; set; }
        public string powered_by { get; set; }        
        public long trial_file_limit { get; set; }
        public long trial_file_delay { get; set; }
    }
}
