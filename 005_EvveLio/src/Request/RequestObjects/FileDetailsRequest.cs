/*
 * Requests file/details for a list of resource ids; the response's file_data is a list of
 * FileDetail records.
 */
using System.Collections.Generic;
using EvveLio.Request;
using Newtonsoft.Json;


namespace EvveLio.Request.RequestObjects
{
  public class FileDetailsRequest : RequestParams<FileDetailsResponse>
  {
    override internal string endPoint { get { return "file/details"; } }
    public List<string> resource_ids { get; set; }

    public FileDetailsRequest(List<string> resource_ids)
    {
      this.resource_ids = resource_ids;
    }
  }

  public class FileDetailsResponse
  {
    public List<FileDetail> file_data { get; set; }
  }
}
