namespace EvveLio.Request
{
    public abstract class RequestParams<TReturn>
    {
        internal bool infiniteRetryOnWebException = false;

        internal abstract string endPoint { get; }
        internal virtual MPCBClient.Utilities.LoggerM.LogFile AdditionalLogFile { get { return MPCBClient.Utilities.LoggerM.LogFile.NONE; } }

        /// <summary>
        /// This calls the four-argument overload with 0 for requestTimeOverride.
        /// </summary>
        public Response<TReturn> execute(string token, string tokenSecret, long userId)
        {
            return execute(token, tokenSecret, userId, 0);
        }

        /// <summary>
        /// Execute the requestParams object
        /// </summary>
        /// <param name="token">The auth token for the user</param>
        /// <param name="tokenSecret">The token secret for the user</param>
        /// <param name="userId">the id of the user</param>
        public Response<TReturn> execute(string token, string tokenSecret, long userId, long requestTimeOverride = 0)
        {
            // Setup the request
            Response<TReturn> response = Request<RequestParams<TReturn>, TReturn>.execute(this, token, tokenSecret, userId, requestTimeOverride);

            // An error object with code 200 is treated as success and returned as is. Any other
            // error code is thrown as GridException.
            if (response.error != null && response.error.code != 200)
            {
                throw new GridException(response.error);
            }

            return response;
        }

        /// <summary>
        /// Only the endpoint is sent; no token or user ID is passed.
        /// </summary>
        public Response<DescribeResult> describe()
        {
            return Request<RequestParams<DescribeResult>, DescribeResult>.describe(endPoint);
        }
    }
}
