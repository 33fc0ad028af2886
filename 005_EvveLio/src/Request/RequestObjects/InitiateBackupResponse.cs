/*
 * Reply to a backup start: a success flag and a backup id.
 */
using System;

namespace EvveLio.Request.RequestObjects
{
    public class InitiateBackupResponse
    {
        public Boolean success { get; set; }
        public string backup_id { get; set; }
    }
}
