/*
 * Pairs a FileDetail with the path to restore it to and a restored flag, which starts false in
 * both constructors.
 */
using EvveLio.Request.RequestObjects;

namespace RalraRex.Models
{
    public class RestoreQueueItem
    {
        public FileDetail rFile;
        public string fullPath;
        public bool restored;

        public RestoreQueueItem(FileDetail rFile, string fullPath)
        {
            this.rFile = rFile;
            this.fullPath = fullPath;
            this.restored = false;
        }

        public RestoreQueueItem() { }
    }
}
