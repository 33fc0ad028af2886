using System;
using System.Threading;
using RalraRex.RemoteData.FileManagement;
using RalraRex.Utilities;

namespace RalraRex.Sync
{
    /// <summary>
    /// The background thread both queue processors run: a pass over their queues, then a wait
    /// until the queues change or a few seconds pass.
    /// </summary>
    public abstract class QueueProcessor
    {
        protected const int BATCH = 50;
        private const int IDLE_WAIT_MS = 5000;

        private Thread _thread;
        protected volatile bool _stop;

        protected ALTANIXClient _client;
        protected FileManagement _fileManagement;
        protected QueueMarshall _queueMarshall;

        /// <summary>Set when the processor's queues gain an item.</summary>
        protected abstract AutoResetEvent queueChanged { get; }

        /// <summary>One pass over the queues; true when any item was taken out.</summary>
        protected abstract bool processQueues();

        protected void start(string threadName)
        {
            if (_thread != null && _thread.IsAlive) { return; }
            _stop = false;
            _thread = new Thread(new ThreadStart(run));
            _thread.IsBackground = true;
            _thread.Name = threadName;
            _thread.Start();
        }

        /// <summary>
        /// Safe to call when the processor never started.
        /// </summary>
        public void abort()
        {
            _stop = true;
            if (_thread == null || !_thread.IsAlive) { return; }
            queueChanged.Set();
            try
            {
                if (!_thread.Join(5000))
                    _thread.Abort();
            }
            catch (Exception) { }
        }

        private void run()
        {
            while (!_stop)
            {
                bool worked = false;
                try
                {
                    worked = processQueues();
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.logException(ex, Logger.LogFile.sync);
                }
                if (!worked && !_stop)
                    queueChanged.WaitOne(IDLE_WAIT_MS);
            }
        }
    }
}
