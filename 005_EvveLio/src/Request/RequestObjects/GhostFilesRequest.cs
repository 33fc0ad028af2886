/*
 * Posts one file_data string to its endpoint unchanged and gets back a single operation result for
 * the whole call.
 */
namespace EvveLio.Request.RequestObjects
{
    public class GhostFilesRequest : RequestParams<GhostFilesResponse>
    {
        internal override string endPoint { get { return "folder/imminent"; } }

        public string file_data { get; set; }

        public GhostFilesRequest(string fileData)
        {
            this.file_data = fileData;
        }
    }

    public class GhostFilesResponse
    {
        public OperationResult operation_result { get; set; }
    }
}
