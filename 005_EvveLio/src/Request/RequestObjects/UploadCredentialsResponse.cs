/*
 * Holds upload credentials: a bucket, a key id, a secret key, a token and an expiry.
 */
using System;

namespace EvveLio.Request.RequestObjects
{
    public class UploadCredentialsResponse 
    {
        public string upload_bucket { get; set; }

        public string key_id { get; set; }
        public string secret_key { get; set; }
        public string token { get; set; }
        public DateTime expiry { get; set; }

        /// <summary>
        /// Returns true only when the bucket, key id, secret key and token are all non-empty.
        /// Expiry is not checked, so expired values still pass.
        /// </summary>
        public bool hasData()
        {
            if (!String.IsNullOrEmpty(upload_bucket) && !String.IsNullOrEmpty(key_id) && !String.IsNullOrEmpty(secret_key) && !String.IsNullOrEmpty(token))
            {
                return true;
            }

            return false;
        }
    }
}
