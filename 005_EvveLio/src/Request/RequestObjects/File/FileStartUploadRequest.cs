/*
 * Asks file/startupload for upload URLs for a list of data keys. The response pairs each data key
 * with an upload key, URL, bucket and url_lifetime.
 */
using System.Collections.Generic;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects.File
{
  public class FileStartUploadRequest : RequestParams<FileStartUploadResponse>
  {
    override internal string endPoint { get { return "file/startupload"; } }
    public List<string> data_keys { get; set; }
    public bool use_md5_header { get; set; }
    public bool unsigned_upload_url { get; set; }

    /// <summary>
    /// Every instance turns on the MD5 header and unsigned URL options and sets
    /// infiniteRetryOnWebException, which execute hands to ClientRequest.doWebRequest.
    /// </summary>
    public FileStartUploadRequest(List<string> datakeys)
    {
      this.infiniteRetryOnWebException = true;
      this.data_keys = datakeys;
      this.use_md5_header = true;
      this.unsigned_upload_url = true;
    }
  }

  public class FileStartUploadResponse
  {
    public List<ResumableUploadUrl> upload_urls { get; set; }
  }

  public class ResumableUploadUrl
  {
    public string data_key { get; set; }
    public string upload_key { get; set; }
    public string upload_url { get; set; }
    public string bucket { get; set; }
    public long url_lifetime { get; set; }
  }

}
