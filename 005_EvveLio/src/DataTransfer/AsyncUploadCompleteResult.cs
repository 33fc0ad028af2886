/*
 * Holds the outcome of a finished upload as public fields: the resource id and path, checksum,
 * signature bytes, signature hash and name, the time fields and size of the file, a
 * caller-supplied state object, and flags for a delta transfer and a no-op result.
 */
namespace EvveLio.DataTransfer
{
    public class AsyncUploadCompleteResult
    {
        public string resourceId;
        public string filePath;
        public string checksum;
        public byte[] signature;
        public string sighash;
        public string fileName;
        public long mtime;
        public long ctime;
        public long size;
        public object userState;
        public bool doNothing;
        public bool wasDelta;

        /// <summary>
        /// The didNothing argument is stored in the doNothing field; every other argument goes to
        /// the field of the same name.
        /// </summary>
        public AsyncUploadCompleteResult(string resourceId, string filePath, string checksum, byte[] signature, string sighash, string fileName, long mtime, long ctime, long size, bool wasDelta, bool didNothing, object userState)
        {
            this.filePath = filePath;
            this.resourceId = resourceId;
            this.checksum = checksum;
            this.signature = signature;
            this.sighash = sighash;
            this.fileName = fileName;
            this.mtime = mtime;
            this.ctime = ctime;
            this.size = size;
            this.userState = userState;
            this.wasDelta = wasDelta;
            this.doNothing = didNothing;
        }

        /// <summary>
        /// Sets only doNothing, so strings and signature stay null and all numbers stay zero.
        /// </summary>
        public AsyncUploadCompleteResult(bool doNothing) 
        {
            this.doNothing = doNothing;
        }
    }
}
