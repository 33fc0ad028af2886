/*
 * Asks for the device's root resources; the call has no body fields of its own.
 */
namespace EvveLio.Request.RequestObjects
{
    public class RootResourcesRequest : RequestParams<RootResourcesResponse>
    {
        internal override string endPoint { get { return "device/roots"; } }
        
    }
}
