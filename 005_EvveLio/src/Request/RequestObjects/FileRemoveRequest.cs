/*
 * Builds the file removal call from a dataset, a sync flag and items that each name one resource
 * id. Unlike the rename and store requests, register_sync here comes from the caller rather than
 * from the dataset.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace EvveLio.Request.RequestObjects
{
    public class FileRemoveRequest : RequestParams<FileRemoveResponse>
    {
        internal override string endPoint { get { return "file/remove"; } }

        /// <summary>
        /// StringEnumConverter writes the enum member's name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DataSet dataset { get; set; }

        public bool register_sync { get; set; }

        public List<FileRemoveRequestItem> files { get; set; }

        public FileRemoveRequest(DataSet dataset, bool registerSync, List<FileRemoveRequestItem> files)
        {
            this.files = files;
            this.dataset = dataset;
            this.register_sync = registerSync;
        }
    }

    public class FileRemoveRequestItem
    {
        public string resource_id { get; set; }

        public FileRemoveRequestItem(string resourceId)
        {
            this.resource_id = resourceId;
        }
    }

}
