/*
 * Payload for account/create carrying name, email, password, partner id, verify value and the
 * affiliate hash and tid. execute leaves this endpoint's request text out of its logs. The
 * response holds the new account_id.
 */
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects.Account
{
    public class AccountCreateRequest : RequestParams<AccountCreateResponse>
    {
        override internal string endPoint { get { return "account/create"; } }
        public long partner_id { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string name { get; set; }
        public string verify { get; set; }

        /// <summary>
        /// Filled from the affiliateHash and affiliateTid constructor arguments and sent under the
        /// keys hash and tid.
        /// </summary>
        public string hash { get; set; }
        public string tid { get; set; }

        public AccountCreateRequest(string name, string email, string password, long partnerId, string verify, string affiliateHash, string affiliateTid)
        {
            this.partner_id = partnerId;
            this.email = email;
            this.password = password;
            this.name = name;
            this.verify = verify;
            this.hash = affiliateHash;
            this.tid = affiliateTid;
        }
    }

    public class AccountCreateResponse
    {
      public long account_id { get; set; }
    }
    
}
