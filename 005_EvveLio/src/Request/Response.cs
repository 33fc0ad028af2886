using EvveLio.Request.RequestObjects;
using System;
using System.Linq;

namespace EvveLio.Request
{
    /// <summary>
    /// The envelope for every server reply. A failed parse still yields an object, with its error
    /// set.
    /// </summary>
    public class Response<T>
    {
        //This root object is used for all responses from the servers, so we have these fields that are common
        public string raw { get; set; }//The raw JSON returned

        public string stackTrace { get; set; } //The stack trace for JSON deserializations that failed

        public Error error { get; set; } //If not null, then there was an error in the response


        //This field is the important part where the actual requested object(s) is seen
        public T result { get; set; }

        public string gprc { get; set; }
        public string gprc_ver { get; set; }
        public double execution_time { get; set; }
        public double total_execution_time { get; set; }

        /// <summary>
        /// Never throws on bad JSON, which instead comes back as an error response with code 999.
        /// </summary>
        public static Response<T> fromJson(string json)
        {
            try
            {
                Response<T> ret = Newtonsoft.Json.JsonConvert.DeserializeObject<Response<T>>(json);
                // The raw text is kept alongside the parsed result so it can be inspected later.
                ret.raw = json;
                return ret;
            }
            catch (Exception e)
            {
                return jsonErrorResponse(json, e);
            }
        }

        /// <summary>
        /// The result stays at its default value. The raw text and the exception details are kept.
        /// </summary>
        private static Response<T> jsonErrorResponse(string json, Exception ex)
        {
            Response<T> ret = new Response<T>();
            ret.error = new Error
            {
                message = "An error occured while retreiving data from the server",
                code = 999
            };

            ret.raw = json;
            ret.stackTrace = ex.ToString();

            return ret;
        }
    }

    /// <summary>
    /// An error code with its message, used both for the envelope and for each item.
    /// </summary>
    public class Error
    {
        public Int64 code { get; set; }
        public string message { get; set; }

    }

}
