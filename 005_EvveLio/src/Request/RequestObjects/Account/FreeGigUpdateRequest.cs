/*
 * Sends a verify value to account/freegigupdate; the response reports an OperationResult for the
 * update.
 */
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects.Account
{
    public class FreeGigUpdateRequest : RequestParams<FreeGigUpdateResponse>
    {
        override internal string endPoint { get { return "account/freegigupdate"; } }

        public string verify { get; set; }

        public FreeGigUpdateRequest(string verify)
        {
            this.verify = verify;
        }
    }

    public class FreeGigUpdateResponse
    {
        public OperationResult operation_result { get; set; }
    }

}
