using System;
using System.Net;
using EvveLio.Http;
using EvveLio.Request;

namespace EvveLio.Utilities
{
    /// <summary>
    /// The requests that reach the API, upload and download hosts, on Lornevex's preconfigured
    /// request (no proxy, no 100-continue, TLS, a 3 minute timeout).
    /// </summary>
    public static class RequestFactory
    {
        /// <summary>
        /// A form POST to the API; null when no request can be made for the URL.
        /// </summary>
        public static HttpWebRequest getStandardRequest(string url, long contentLength)
        {
            try
            {
                HttpWebRequest request = Lornevex.Library.SharpRSync.RequestFactory.create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = contentLength;
                request.UserAgent = RequestConfig.USER_AGENT;
                return request;
            }
            catch (Exception e)
            {
                MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.CLIENT);
                return null;
            }
        }

        /// <summary>
        /// A PUT of contentLength bytes, streamed as written rather than buffered, so that large
        /// files and resumed parts go out as they are read. A streamed PUT cannot follow a redirect,
        /// so a 3xx answer (the 308 of a resumable upload) comes back as the response itself.
        /// </summary>
        public static HttpWebRequest getPutRequest(string url, long contentLength)
        {
            HttpWebRequest request = Lornevex.Library.SharpRSync.RequestFactory.create(url);
            request.Method = "PUT";
            request.ContentLength = contentLength;
            request.AllowWriteStreamBuffering = false;
            request.AllowAutoRedirect = false;
            request.ReadWriteTimeout = Timeouts.TRANSFER_READ_WRITE_MS;
            request.UserAgent = RequestConfig.USER_AGENT;
            return request;
        }
    }
}
