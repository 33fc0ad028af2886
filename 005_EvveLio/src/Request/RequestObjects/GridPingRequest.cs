/*
 * A ping call with no body fields beyond its endpoint path.
 */
namespace EvveLio.Request.RequestObjects
{
    public class GridPingRequest : RequestParams<GridPingResponse>
    {
        internal override string endPoint { get { return "grid/ping"; } }
    }
}
