/*
 * Requests account/licence with an empty payload and also copies each logged exchange to the
 * LICENCE log. The response lists upgrade records along with the account's size limits, daily
 * upload quotas, drive permissions and subscription flags.
 */
using System;
using System.Collections.Generic;
using EvveLio.Request;
using MPCBClient.Utilities;

namespace EvveLio.Request.RequestObjects
{
  public class AccountLicenceRequest : RequestParams<AccountLicenceResponse>
  {
    override internal string endPoint { get { return "account/licence"; } }
    override internal LoggerM.LogFile AdditionalLogFile { get { return LoggerM.LogFile.LICENCE; } }
  }

  public class AccountLicenceResponse
  {
    /// <summary>
    /// Each Upgrade carries its licence id, type, display text and expiry date.
    /// </summary>
    public List<Upgrade> upgrades { get; set; }
    public long upload_size_limit { get; set; }
    public long restricted_size_limit { get; set; }
    public bool restricted_upload_size { get; set; }
    public long sync_space { get; set; }
    public long daily_upload_bytes { get; set; }
    public long daily_upload_files { get; set; }
    public bool allow_external_drives { get; set; }
    public bool allow_network_drives { get; set; }
    public bool business_account { get; set; }
    public bool active_subscription { get; set; }
    public bool auto_video_backup { get; set; }
    public bool account_deleted { get; set; }
    public bool show_complete_report { get; set; }
    public long space_remaining { get; set; }
    /// <summary>
    /// Like the other size fields, this is a raw long from the server; nothing here converts its
    /// units.
    /// </summary>
    public long dragdrop_size_limit { get; set; }
  }

  public class Upgrade
  {
    public string licence_id { get; set; }
    public string licence_type { get; set; }
    public string licence_display { get; set; }
    public DateTime expiry_date { get; set; }
  }
}
