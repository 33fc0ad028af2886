/*
 * Requests account/extexclude and turns the returned comma-separated extension list into a
 * normalized string.
 */
using System;
using System.Linq;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects.Account
{
  internal class AccountDefaultExtensionExclusionRequest : RequestParams<AccountDefaultExtensionExclusionsResponse>
  {
    override internal string endPoint { get { return "account/extexclude"; } }
  }

  public class AccountDefaultExtensionExclusionsResponse
  {
    public bool force { get; set; }
    public string exclude { get; set; }

    /// <summary>
    /// Splits on commas, trims each entry and strips its leading dots, then joins the entries
    /// again: " .jpg, ..tmp,log" gives "jpg,tmp,log", and null or empty gives an empty string.
    /// </summary>
    public override string ToString()
    {
      if (string.IsNullOrEmpty(exclude))
        return "";

      String[] exclusions = exclude.Split(',');
      for (int i = 0; i < exclusions.Length; i++)
      {
        exclusions[i] = exclusions[i].Trim().TrimStart('.');
      }

      return String.Join(",", exclusions);
    }

  }
}
