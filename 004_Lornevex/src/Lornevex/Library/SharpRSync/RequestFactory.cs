using System;
using System.Net;

namespace Lornevex.Library.SharpRSync
{
    /// <summary>
    /// Used for easier generation of configured requests.
    /// </summary>
    public static class RequestFactory
    {
        /// <summary>
        /// Used to create a preconfigured HttpRequest.
        /// </summary>
        public static HttpWebRequest create(String url)
        {
            HttpWebRequest request = null;
            Uri host = new Uri(url);

            // Mono doesn't expect the 100 continue, so it is disabled.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            ServicePoint point = ServicePointManager.FindServicePoint(host);
            // The connection limit is set on the shared service point for this host, so it applies
            // to all requests to it.
            point.ConnectionLimit = 1000;

            request = (HttpWebRequest)HttpWebRequest.Create(host);

            // Lornevex is never going to use proxie(s) so just in case mono checks
            // the windows registry and finds a proxy configured there we set the proxy
            // to null.
            request.Proxy = null;
            // Timeout is in milliseconds: 180 * 1000 = 3 minutes.
            request.Timeout = 180 * 1000;
            return request;
        }
    }
}
