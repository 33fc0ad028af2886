/*
 * Runs the sync on a timer, one pass at a time. Setting enabled to true builds a one-shot 2-second
 * timer. Its handler starts a background thread that runs an InSyncer pass, blocks on the static
 * getSyncChangesDone event until that pass signals, then rearms the timer with the SyncRetryDelay
 * setting. Abort stops both the timer and the thread.
 */
using System;
using RalraRex;
using System.Threading;
using RalraRex.Sync;

namespace RalraRex.Sync
{
	public class InSyncTimer
	{
        /// <summary>
        /// Static, so every instance and any outside code waiting on it share one event; each
        /// constructor call replaces it with one that starts signalled.
        /// </summary>
        public static System.Threading.ManualResetEvent getSyncChangesDone;
        
        System.Timers.Timer _syncTimer;
		System.Threading.Thread _syncThread;
        int _syncRetryDelay;
		public InSyncTimer()
		{
            getSyncChangesDone = new ManualResetEvent(true);
		}

        private bool _enabled;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value)
                {
                    if (_syncTimer != null)
                    {
                        // Disposing the old timer before building a new one keeps a repeated
                        // enabled = true from leaving two timers firing the handler.
                        try { _syncTimer.Dispose(); } catch (Exception) { }
                    }
                    
                    _syncTimer = new System.Timers.Timer();
                    _syncTimer.Interval = 2000;
                    // One tick at a time: the handler starts the timer again when its sync is done.
                    _syncTimer.AutoReset = false;
                    _syncTimer.Elapsed += new System.Timers.ElapsedEventHandler(_syncTimer_Elapsed);
                    _syncTimer.Enabled = true;
                }
                else if (_syncTimer != null)
                {
                    // Disabling keeps the timer object, so a later enable disposes it and builds a
                    // fresh one.
                    _syncTimer.Enabled = false;
                }
                _enabled = value;
            }
        }
		
        public void Abort()
        {
            if (_syncTimer != null)
            {
                _syncTimer.Stop();
                _syncTimer.Dispose();
            }
            if (_syncThread != null && _syncThread.IsAlive)
            {
                try
                {
                    _syncThread.Abort();
                    _syncThread.Join();
                }
                catch (Exception) { }
            }
        }
        private void _syncTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // This handler blocks until inSync sets getSyncChangesDone at the end of its run.
            getSyncChangesDone.Reset();
            // If a pass from an earlier tick is still alive, startInSync returns without starting
            // another, and the wait below is released when that running pass sets the event at its
            // end.
            startInSync();
            getSyncChangesDone.WaitOne();
            
            // A parse failure leaves 0, which the clamp turns into 1000 ms; InSyncer writes
            // "30000" when its license check fails, which gives a 30-second gap before the next
            // pass.
            int.TryParse(SharedStack.GlobalSettings.Settings.GetSetting(SharedStack.GlobalSettings.Settings.SettingKey.SyncRetryDelay).value, out _syncRetryDelay);
            if (_syncRetryDelay < 1000)
            {
                _syncRetryDelay = 1000;
            }

            // Any exception while rearming is swallowed, and the one-shot timer is then left
            // without a tick scheduled.
            try
            {
                _syncTimer.Enabled = false;
                _syncTimer.Interval = _syncRetryDelay;
                _syncTimer.Enabled = true;
            }
            catch (Exception) { }
        }

        private bool isRunning()
        {
            if (_syncThread != null && _syncThread.IsAlive)
                return true;
            return false;
        }

        private void startInSync()
        {
            if (isRunning()) { return; }
            _syncThread = new System.Threading.Thread(inSync);
            _syncThread.IsBackground = true;
            _syncThread.Priority = System.Threading.ThreadPriority.Normal;
            _syncThread.Name = "SyncThread";
            if (!_syncThread.IsAlive)
            {
                _syncThread.Start();
            }
        }


        /// <summary>
        /// Builds a fresh InSyncer for each pass and swallows exceptions from sync and Dispose, so
        /// the final Set is reached and the blocked timer handler is released.
        /// </summary>
        private void inSync()
        {
            SharedStack.Sync.IInSyncer syncer = new SharedStack.Sync.InSyncer();
            try
            {
                syncer.sync(false);
            }
            catch (System.Exception)
            { }
            if (syncer != null)
            {
                try
                {
                    syncer.Dispose();
                }
                catch (System.Exception)
                { }
            }
            getSyncChangesDone.Set();
        }

	}
}
