/*
 * A node metrics call with no body fields beyond its endpoint path.
 */
namespace EvveLio.Request.RequestObjects
{
    public class NodeMetricsRequest : RequestParams<NodeMetricsResponse>
    {
        internal override string endPoint { get { return "node/metrics"; } }
        
    }
  
}
