using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Reflection;
using System.Web;
using EvveLio.Utilities;


namespace EvveLio.Request
{
    public static class ClientRequest
    {
        /// <summary>
        /// Perform a request to the given url with the given postData, data gathered from the url is then returned
        /// </summary>        
        /// <param name="url">endpoint to send the web request to</param>
        /// <param name="postData">json data to send in the same web request</param>
        /// <param name="infiniteRetry">will the web request retry forever in the event of a web exception</param>
        /// <param name="retryCount">how many times will the web request retry in the event of a massive failure if infiniteRetry = false</param>
        /// <returns></returns>
        public static string doWebRequest (string url, byte[] postData, string id, bool infiniteRetry, int retryCount = 3, string userAgentOverride = "")
        {
            long totalretrycount = retryCount;

            ExponentialBackoff backoff = new ExponentialBackoff();
            while (retryCount-- > 0 || infiniteRetry)
            {
                try
                {
                    return doWebRequest(url, postData, id, userAgentOverride);
                }
                catch (WebException)
                {
                    backoff.Sleep();
                    continue;
                }
                catch (Exception)
                {
                    totalretrycount--;
                }

                if (totalretrycount <= 0)
                {
                    break;
                }

                backoff.Sleep();
            }
            throw new Exception("web request max retry hit without successfull response");
        }

        private static bool checkedForSpecialDebug = false;
        public static bool allowSpecialDebug = false;

        private static string doWebRequest(string url, byte[] postData, string id, string userAgentOverride = "")
        {
            // The marker file is checked only once per process. Adding it later takes effect only
            // after a restart.
            if (!checkedForSpecialDebug)
            {
                // SPECIAL DEBUG
                try
                {
                    string fileBat = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).TrimEnd('\\') + @"\jah99342rur9r99h439t03h4.debug";
                    if (File.Exists(fileBat))
                    {
                        allowSpecialDebug = true;
                    }
                }
                catch (Exception)
                {
                }
                checkedForSpecialDebug = true;
            }

            // A null request returns "" as if the call succeeded, so the retry wrapper does not
            // retry it.
            HttpWebRequest webRequest = RequestFactory.getStandardRequest(url, postData.Length);

            if (webRequest == null)
                return "";

            // Make tests from the VSSLibre side to use different user agent, otherwise it will not passthrough any account related security
            if (string.IsNullOrEmpty(userAgentOverride) == false)
            {
                webRequest.UserAgent = userAgentOverride;
            }

            string result = "";
            long ticksNeeded = 0;
            // TickCount is in milliseconds, so the logged request time is milliseconds.
            long ticks = System.Environment.TickCount;
            try
            {
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(postData, 0, postData.Length);
                    requestStream.Close();
                }

                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    using (Stream responseStream = webResponse.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {

                            result = streamReader.ReadToEnd();

                            streamReader.Dispose();
                            responseStream.Dispose();

                            ticksNeeded = System.Environment.TickCount - ticks;
                        }
                    }
                }
            }
            catch (WebException e)
            {
                ticksNeeded = System.Environment.TickCount - ticks;
                // The server's error body is logged when there is one. A missing response or a
                // failed read is ignored, so the original exception is still rethrown.
                try
                {
                    using (Stream responseStream = e.Response.GetResponseStream())
                    {
                        using (StreamReader readStream = new StreamReader(responseStream))
                        {
                            string msg = readStream.ReadToEnd();
                            MPCBClient.Utilities.LoggerM.logMessage(msg, MPCBClient.Utilities.LoggerM.LogFile.CLIENT);
                        }
                    }
                }
                catch
                {
                }

                // FIX - 111: for any reason with network exceptions (Mostly terminator network cases) this webexception dies here-> e.WebResponse.GetResponseStream()
                // "An unexpected network error occured when reading from the response stream; see Stack Trace for details.  The response stream will now be closed." [System.Data.Services.Client.DataServiceQueryException]
                // this error handling is probably not very legit.
                MPCBClient.Utilities.LoggerM.logMessage(id + " << | NETWORK ERROR: " + System.Web.HttpUtility.UrlDecode(url) + System.Environment.NewLine + e.ToString() + System.Environment.NewLine + "REQUEST TIME: " + ticksNeeded + System.Environment.NewLine, MPCBClient.Utilities.LoggerM.LogFile.CLIENT);

                throw;
            }
            catch (Exception e)
            {
                ticksNeeded = System.Environment.TickCount - ticks;
                MPCBClient.Utilities.LoggerM.logMessage(id + " << | NETWORK ERROR: " + System.Web.HttpUtility.UrlDecode(url) + System.Environment.NewLine + e.ToString() + System.Environment.NewLine + "REQUEST TIME: " + ticksNeeded + System.Environment.NewLine, MPCBClient.Utilities.LoggerM.LogFile.CLIENT);

                throw;
            }

            return result;
        }
    }
}
