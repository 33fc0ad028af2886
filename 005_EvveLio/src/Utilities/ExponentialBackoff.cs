using System;
using System.Threading;

namespace EvveLio.Utilities
{
    /// <summary>
    /// Waits between retries: 1 s, then twice as long each time, at most a minute.
    /// </summary>
    public class ExponentialBackoff
    {
        private const int FIRST_MS = 1000;
        private const int MAX_MS = 60 * 1000;

        private int _nextMs = FIRST_MS;

        public void Sleep()
        {
            Thread.Sleep(_nextMs);
            _nextMs = Math.Min(_nextMs * 2, MAX_MS);
        }
    }
}
