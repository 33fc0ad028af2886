/*
 * Holds the FolderDetail records returned for a folder details call.
 */
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class FolderDetailsResponse
    {
        public List<FolderDetail> folder_data { get; set; }
    }
}
