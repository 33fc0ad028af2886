/*
 * Reports a restore's file and byte counts, start and end times, full-restore flag and device id
 * to device/restore. The response type has no fields.
 */
using System;
using Newtonsoft.Json;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects
{
  public class SendDeviceRestoreStatsRequest : RequestParams<SendDeviceRestoreStatsResponse>
  {
    override internal string endPoint { get { return "device/restore"; } }

    public long files { get; set; }
    public long bytes { get; set; }

    /// <summary>
    /// JavaScriptDateTimeConverter writes the time as a JavaScript new Date(milliseconds)
    /// constructor rather than an ISO string; end_time is written the same way.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.JavaScriptDateTimeConverter))]
    public DateTime start_time { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.JavaScriptDateTimeConverter))]
    public DateTime end_time { get; set; }
    
    public bool full_restore { get; set; }
    public string device_id { get; set; }

    public SendDeviceRestoreStatsRequest(long filesRestored, long bytesRestored, DateTime startTime, DateTime endTime, bool fullRestore, string deviceId)
    {
      files = filesRestored;
      bytes = bytesRestored;
      start_time = startTime;
      end_time = endTime;
      full_restore = fullRestore;
      device_id = deviceId;
    }
  }

  public class SendDeviceRestoreStatsResponse
  {
  }
}
