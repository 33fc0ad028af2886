/*
 * Requests the users/settings endpoint, sending device_id in the payload; SettingTest is the shape
 * of the returned username and device channel.
 */
using EvveLio.Request;

namespace EvveLio.Request
{
  public class GetSettings : RequestParams<SettingTest>
  {
    public string device_id { get; set; }
    public GetSettings()
    {
    }
    override internal string endPoint
    {
      get { return "users/settings"; }
    }
  }

  public class SettingTest
  {
    public string username { get; set; }
    public string device_channel { get; set; }
  }
}
