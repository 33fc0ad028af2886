/*
 * Sends a list of debug entries to device/debug, each with a key, a timestamp and optional info
 * text that defaults to empty. The response type has no fields.
 */
using System;
using System.Collections.Generic;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects
{
  public class DeviceDebugRequest : RequestParams<DeviceDebugResponse>
  {
    override internal string endPoint { get { return "device/debug"; } }
    /// <summary>
    /// No constructor sets this list, so it must be assigned before the request is sent.
    /// </summary>
    public List<DeviceDebugListItem> keys { get; set; }

  }

  public class DeviceDebugListItem
  {
    public string debug_key { get; set; }
    public DateTime datetime { get; set; }
    public string info { get; set; }
    public DeviceDebugListItem(string debugKey, DateTime dateTime, string info = "")
    {
      debug_key = debugKey;
      datetime = dateTime;
      this.info = info;
    }
  }

  public class DeviceDebugResponse
  {
  }
}
