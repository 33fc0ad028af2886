/*
 * Triggers a sync; the call has no body fields of its own.
 */
namespace EvveLio.Request.RequestObjects
{
    public class SyncTriggerRequest : RequestParams<SyncTriggerResponse>
    {
        internal override string endPoint { get { return "sync/trigger"; } }
    }
}
