/*
 * Carries one upload progress report: the bytes in the latest chunk, the running total sent, the
 * overall size and the caller's state.
 */
using System;


namespace EvveLio.DataTransfer
{
    public class UploadProgressEventArgs : EventArgs
    {
        public long incrementTransferred;
        public long transferred;
        public long total;
        public object userState;

        
        
        
        
        public float percentComplete
        {
            get
            {
                // Returns a fraction, not a percentage: 50 of 200 bytes gives 0.25, and a zero or
                // negative total gives 0 so there is no division by it.
                if (total <= 0)
                    return 0.0f;

                return (float)transferred / total;
            }
        }

        public UploadProgressEventArgs(long incrementTransferred, 
            long transferred, long total, object userState)
        {
            this.incrementTransferred = incrementTransferred;
            this.transferred = transferred;
            this.total = total;
            this.userState = userState;
        }
    }
}
