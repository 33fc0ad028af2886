/*
 * Holds the single timestamp that a ping call returns.
 */
namespace EvveLio.Request.RequestObjects
{
    public class GridPingResponse
    {
        public long timestamp { get; set; }
    }
}
