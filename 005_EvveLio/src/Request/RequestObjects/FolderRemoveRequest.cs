/*
 * Builds the folder removal call from a dataset, a caller-supplied sync flag and items that each
 * name one folder resource id. As in FileRemoveRequest, register_sync is passed in rather than
 * derived from the dataset.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvveLio.Request.RequestObjects
{
    public class FolderRemoveRequest : RequestParams<FolderRemoveResponse>
    {
        internal override string endPoint { get { return "folder/remove"; } }

        /// <summary>
        /// Sent as the enum member's name through StringEnumConverter, not as its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DataSet dataset { get;  set; }

        public bool register_sync { get;  set; }

        public List<FolderRemoveRequestItem> folders { get;  set; }

        public FolderRemoveRequest(DataSet dataset, bool registerSync, List<FolderRemoveRequestItem> folders)
        {
            this.folders = folders;
            this.dataset = dataset;
            this.register_sync = registerSync;
        }
    }
    public class FolderRemoveRequestItem
    {
        public string resource_id { get; set; }

        public FolderRemoveRequestItem(string resourceId)
        {
            this.resource_id = resourceId;
        }
    }
}
