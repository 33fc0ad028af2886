/*
 * Asks for folder details by sending a list of resource ids. The reply's FolderDetail entries can
 * be turned into change log items.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FolderDetailsRequest : RequestParams<FolderDetailsResponse>
    {
        internal override string endPoint { get { return "folder/details"; } }
        public List<string> resource_ids { get; set; }

        public FolderDetailsRequest(List<string> resourceIds)
        {
            this.resource_ids = resourceIds;
        }
    }
}
