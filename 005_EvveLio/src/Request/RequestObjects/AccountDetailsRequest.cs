/*
 * Requests account/details and also copies the logged exchange to the LICENCE log through
 * AdditionalLogFile. The response holds the creation time, counts of sub-accounts and devices,
 * currency, discounts and the resolved partner id.
 */
using System;
using EvveLio.Request;
using MPCBClient.Utilities;

namespace EvveLio.Request.RequestObjects
{
  public class AccountDetailsRequest : RequestParams<AccountDetailsResponse>
  {
    override internal string endPoint { get { return "account/details"; } }
    override internal LoggerM.LogFile AdditionalLogFile { get { return LoggerM.LogFile.LICENCE; } }
  }
  public class AccountDetailsResponse
  {
    public DateTime created { get; set; }
    public long sub_accounts { get; set; }
    public long devices { get; set; }
    public string currency { get; set; }
    public long discount { get; set; }
    public long renewal_dicount { get; set; }
    public long resolved_partner_id { get; set; }
  }
}
