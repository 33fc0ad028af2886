/*
 * Requests upload credentials; the call has no body fields of its own.
 */
namespace EvveLio.Request.RequestObjects
{
    public class UploadCredentialsRequest : RequestParams<UploadCredentialsResponse>
    {
        internal override string endPoint { get { return "upload/credentials"; } }
        

    }
}
