/*
 * Holds one file's store result: its ikey, operation result, resource id, any error, checksum,
 * sighash and server time.
 */
namespace EvveLio.Request.RequestObjects
{
    public class FileStoreResponseItem
    {
        public string ikey { get; set; }
        public OperationResult operation_result { get; set; }
        public string resource_id { get; set; }
        public Error error { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }
        public long servertime { get; set; }
    }
}
