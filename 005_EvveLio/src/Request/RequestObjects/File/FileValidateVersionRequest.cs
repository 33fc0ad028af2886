/*
 * Posts files to version/verify, each identified by ikey, resource id and version number along
 * with a checksum and sighash. Each response item echoes those ids and carries its own
 * OperationResult and Error.
 */
using System.Collections.Generic;
using EvveLio.Request;

namespace EvveLio.Request.RequestObjects.File
{
    public class FileValidateVersionRequest : RequestParams<FileValidateVersionResponse>
    {
        override internal string endPoint { get { return "version/verify"; } }

        /// <summary>
        /// No constructor sets this list; assign it before executing, or it serializes as null.
        /// </summary>
        public List<FileValidateVersionRequestItem> files { get; set; }
    }

    public class FileValidateVersionRequestItem
    {
        public string ikey { get; set; }
        public string resource_id { get; set; }
        public long version_number { get; set; }
        public string checksum { get; set; }
        public string sighash { get; set; }
    }


    public class FileValidateVersionResponse
    {
        public List<FileValidateVersionReponseItem> files { get; set; }
    }

    public class FileValidateVersionReponseItem
    {
        public string ikey { get; set; }
        public string resource_id { get; set; }
        public long version_number { get; set; }
        public OperationResult operation_result { get; set; }
        public Error error { get; set; }
    }

}
