/*
 * Records which upload failed, by resource id and file path, with the caller's state object and
 * whether a delta transfer was being tried.
 */
namespace EvveLio.DataTransfer
{
    public class AsyncUploadFailedResult
    {
        public string resourceId;
        public string filePath;
        public object userState;
        public bool triedDelta;

        public AsyncUploadFailedResult(string resourceId, string filePath, object userState, bool triedDelta)
        {
            this.resourceId = resourceId;
            this.filePath = filePath;
            this.userState = userState;
            this.triedDelta = triedDelta;
        }
    }
}
