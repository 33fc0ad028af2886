/*
 * Holds one file's store-version result: ikey, operation result, resource id, any error and server
 * time.
 */
namespace EvveLio.Request.RequestObjects
{
    public class FileStoreVersionResponseItem
    {
        public string ikey { get; set; }
        public OperationResult operation_result { get; set; }
        public string resource_id { get; set; }
        public Error error { get; set; }
        public long servertime { get; set; }
    }
}
