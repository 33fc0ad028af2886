/*
 * Receives the device list. Each Device carries an id, a name, a creation time, an app version and
 * a resource_root string.
 */
using System;
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class ListAccountDevicesResponse
    {
        public List<Device> devices { get; set; }
    }

    public class Device
    {
        public string device_id { get; set; }
        public string device_name { get; set; }
        public DateTime created { get; set; }
        public string app_version { get; set; }

        public string resource_root { get; set; }
    }
}
