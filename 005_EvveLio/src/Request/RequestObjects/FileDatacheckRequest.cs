/*
 * Checks a list of data keys at file/datacheck, with sign always true and
 * infiniteRetryOnWebException set. Each result gives the datakey, a found flag, a signed URL and a
 * GoogleSignedUpload holding bucket, key, policy, signature, acl and access id.
 */
using System.Collections.Generic;
using EvveLio.Request;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class FileDatacheckRequest : RequestParams<FileDatacheckResponse>
    {
        override internal string endPoint { get { return "file/datacheck"; } }

        public List<string> check_keys { get; set; }

        public bool sign { get; set; }

        public FileDatacheckRequest(List<string> check_keys)
        {
            this.check_keys = check_keys;
            this.infiniteRetryOnWebException = true;
            this.sign = true;
        }
    }

    public class FileDatacheckResponse
    {
        public List<FileDataCheckResponseItem> check_results { get; set; }
    }

    public class FileDataCheckResponseItem
    {
        public string datakey { get; set; }
        public bool found { get; set; }
        public string signed_url { get; set; }
        public GoogleSignedUpload signed { get; set; }
    }

    public class GoogleSignedUpload
    {
        public string bucket { get; set; }
        public string key { get; set; }
        public string policy { get; set; }
        public string signature { get; set; }
        public string acl { get; set; }

        /// <summary>
        /// This is the only PascalCase property here, so its JSON key is GoogleAccessId exactly as
        /// written.
        /// </summary>
        public string GoogleAccessId { get; set; }
    }
}
