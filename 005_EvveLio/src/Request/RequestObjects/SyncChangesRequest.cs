/*
 * Asks for sync changes after a last_check time, with a limit on how many are returned. The class
 * is internal and stores both values as given.
 */
namespace EvveLio.Request.RequestObjects
{
    class SyncChangesRequest : RequestParams<SyncChangesResponse>
    {
        internal override string endPoint { get { return "sync/changes"; } }

        public double last_check { get; set; }

        public long limit { get; set; }
        public SyncChangesRequest(double lastCheck, long limit)
        {
            this.last_check = lastCheck;
            this.limit = limit;
        }
    }

}
