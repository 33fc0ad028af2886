/*
 * Tracks one upload's byte counts against a start time; the remaining bytes and the average rate
 * are computed fresh on each read rather than stored.
 */
using System;

namespace EvveLio.DataTransfer
{
    public class AsyncUploadProgress
    {
        public DateTime startTime;
        public string filePath;
        public string resourceId;
        public long bytesTotal;
        public long bytesComplete;
        public long totalSeconds; // depricated, calculate it
        public object userState;

        public long bytesRemaining { get { return bytesTotal - bytesComplete; } }
        /// <summary>
        /// Completed bytes divided by elapsed seconds since startTime, e.g. 1,000,000 bytes after 4
        /// s gives 250,000; startTime must be UTC because it is subtracted from DateTime.UtcNow.
        /// </summary>
        public long averageBytesPerSecond { get { return (long)(bytesComplete / (DateTime.UtcNow - startTime).TotalSeconds); } }

        public AsyncUploadProgress(DateTime startTime, string filePath, string resourceId, long fileSize, object userState)
        {
            this.startTime = startTime;
            this.filePath = filePath;
            this.resourceId = resourceId;
            this.bytesTotal = fileSize;
            this.bytesComplete = 0;
            this.totalSeconds = 0;
            this.userState = userState;
        }
    }
}
