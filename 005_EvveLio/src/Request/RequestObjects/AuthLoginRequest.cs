/*
 * Login payload for auth/login carrying partner id, username, secret and app key. The response
 * returns the account, user and partner ids, with the creation value as a string.
 */
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects
{
    public class AuthLoginRequest : RequestParams<AuthLoginResponse>
    {
        override internal string endPoint { get { return "auth/login"; } }
        public long partner_id { get; set; }
        public string username { get; set; }
        public string secret { get; set; }
        public string app_key { get; set; }

        public AuthLoginRequest(long partnerID, string username, string secret, string app_Key)
        {
            this.partner_id = partnerID;
            this.username = username;
            this.secret = secret;
            this.app_key = app_Key;
        }
    }

    public class AuthLoginResponse
    {
        public long Account_ID { get; set; }
        public long User_ID { get; set; }
        public long Partner_ID { get; set; }
        public string Created { get; set; }
    }
}
