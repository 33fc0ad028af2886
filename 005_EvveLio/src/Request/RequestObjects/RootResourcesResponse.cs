/*
 * Holds two root resource values: a device root and a sync root.
 */
namespace EvveLio.Request.RequestObjects
{
    public class RootResourcesResponse
    {
        public string device_root { get; set; }
        public string sync_root { get; set; }
    }
}
