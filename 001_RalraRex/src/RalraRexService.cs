/*
 * Runs a Windows service that does its startup work on its own thread and then polls a shutdown
 * event every ten seconds. At startup the thread wires remoting command handlers. If the
 * configured sync folder exists, it also starts the sync machinery: queue processors, folder
 * listener, indexer, push listener and a 30-minute sync timer. It then creates the backup object,
 * the task scheduler and an hourly device-poll timer, and runs an update check. Backups from the
 * schedule, remote commands and push messages all pass through one locked entry point, and sync
 * runs on at most one thread at a time. OnStop tears these parts down and signals the event; the
 * exception handlers log, stop parts and call OnStart again.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Configuration.Install;
using System.Collections.Generic;
using System.Security.Cryptography;

using BeldaTiaBackupCommonLib;
using RalraRex.Utilities;
using RalraRex.RemoteData.Backup;
using RalraRex.RemoteData.Versioning;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.ResourceRecovery.API.Client;
using RalraRex.Sync;
using RalraRex.ResourceLimits;
using RalraRex.Push;

namespace RalraRex
{
    /// <summary>
    /// Hosts every long-lived component as a field, so that OnStop and the unhandled-exception
    /// handler can reach and shut down whatever ServiceMain managed to create.
    /// </summary>
    public class RalraRexService : ServiceBase
    {
        private const string PUSH_SUBSCRIBE_KEY = "YOUR_PUSH_SUBSCRIBE_KEY";

        /// <summary>
        /// Runs ServiceMain. OnStop waits up to 10 seconds for it to finish after setting the
        /// shutdown event.
        /// </summary>
        protected Thread m_thread;
        /// <summary>
        /// Created unsignaled in OnStart before the main thread starts; OnStop sets it to end the
        /// ServiceMain wait loop.
        /// </summary>
        protected ManualResetEvent m_shutdownEvent;
        /// <summary>
        /// Timeout of each main-loop wait, set to 10 seconds in the constructor, so Execute runs
        /// about every 10 seconds.
        /// </summary>
        protected TimeSpan m_delay;
        protected TaskScheduler _taskScheduler;
        /// <summary>
        /// Replaced under _backupLock by the scheduled-backup handler; the pause, resume and stop
        /// handlers read it without taking the lock.
        /// </summary>
        protected BackupAsync _backup;
        private readonly object _backupLock = new object();
        protected Indexer _indexer;
        protected PushListener _pushListener;
        /// <summary>
        /// Guarded by _syncLock in syncAsync so that at most one sync thread is alive at a time.
        /// </summary>
        private Thread _syncThread;
        private readonly object _syncLock = new object();
        private System.Timers.Timer _syncTimer;
        protected UpQueueProcessor _upQueueProcessor;
        protected DownQueueProcessor _downQueueProcessor;
        protected Eventor _eventor;
        protected System.Timers.Timer _userResourceTimer;
        /// <summary>
        /// Kept so the recovery handlers can call OnStart again with the same arguments.
        /// </summary>
        protected string[] startArgs;
        protected RemoteCommands _remoteCommands;
        private Thread _logSendThread;
        /// <summary>
        /// Set when indexing is requested while a pass is running; the completion handler checks it
        /// to start one more pass.
        /// </summary>
        protected bool _reIndexRequired = false;

        /// <summary>
        /// Environment.TickCount of the last push message that asked for a sync, and 0 until one
        /// arrives. sync() measures the time since this value against 30 minutes.
        /// </summary>
        private static long lastSyncPushMessage = 0;

        /// <summary>
        /// Maps a simple assembly name to a path relative to the executing assembly's folder for
        /// CurrentDomain_AssemblyResolve. In a 64-bit process the SQLite entry is replaced by the
        /// x64 path.
        /// </summary>
        private static List<KeyValuePair<string, string>> dlls = new List<KeyValuePair<string, string>>()
		{
			new KeyValuePair<string, string>("SharedStack", "Shared Stack.dll"),
			new KeyValuePair<string, string>("System.Data.SQLite", @"x86\System.Data.SQLite.dll"),
			new KeyValuePair<string, string>("System.Data.SQLite.Linq", "System.Data.SQLite.Linq.dll")
		};


        /// <summary>
        /// Registers both global exception handlers before any work starts. Each handler logs the
        /// error and calls OnStart to rebuild the service.
        /// </summary>
        public RalraRexService()
        {
            AppDomain.CurrentDomain.UnhandledException +=new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

            // Days 0, hours 0, minutes 0, seconds 10, milliseconds 0, giving a 10-second loop
            // interval.
            m_delay = new TimeSpan(0, 0, 0, 10, 0);
        }

        /// <summary>
        /// Hands one service instance to the Service Control Manager; ServiceBase.Run blocks until
        /// the service process stops.
        /// </summary>
        public static void Main()
        {
            ServiceBase.Run(new RalraRexService());
        }

        /// <summary>
        /// Returns quickly and leaves the real startup to ServiceMain on a new thread, because the
        /// Service Control Manager expects OnStart to return promptly.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Logger.logMessage("computer backup service starting...", Logger.LogFile.service);
                startArgs = args;
                // Must exist before the thread starts, since ServiceMain waits on it in its loop.
                m_shutdownEvent = new ManualResetEvent(false);
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }

            try
            {
                m_thread = new Thread(new ThreadStart(this.ServiceMain));
                m_thread.Name = "RalraRexMainThread";

                m_thread.Start();
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }

            base.OnStart(args);
        }

        /// <summary>
        /// Stops trigger sources first so no new work starts while components shut down: first the
        /// sync timer, then the push listener. After that it aborts the sync thread and stops the
        /// backup, queue processors, indexer and remoting servers. Each step has its own try so one
        /// failure does not skip the rest.
        /// </summary>
        protected override void OnStop()
        {
            // Publishes the STOPPED state through the shared remoting command object so connected
            // clients can see it.
            SingleInstanceServers.commands.backupState = RemoteCommands.BackupState.STOPPED;
            Logger.logMessage("computer backup service stopping...", Logger.LogFile.service);
            try
            {
                if (_syncTimer != null)
                {
                    _syncTimer.Stop();
                    _syncTimer.Dispose();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                // When no sync folder existed at startup the listener was never created, and the
                // exception from this call is caught so shutdown continues.
                _pushListener.stop();
            }
            catch (Exception e)
            {
            }

            try
            {
                _pushListener = null;
            }
            catch (Exception e)
            {
            }

            try
            {
                if (_syncThread != null && _syncThread.IsAlive)
                {
                    _syncThread.Abort();
                }
            }
            catch (Exception e)
            {
            }
            // The queue processors exist only when the sync folder was found, and _backup can be
            // null after the unhandled-exception handler ran, hence the null-conditional calls.
            _backup?.stopBackup();
            _downQueueProcessor?.abort();
            _upQueueProcessor?.abort();
            
            
            try
            {
                if (_indexer != null)
                    _indexer.abortIndexing();
            }
            catch (Exception e)
            {
            }

            try
            {
                SingleInstanceServers.stopAllServers();
            }
            catch (Exception e)
            {
            }

            // Gives the stopped components two seconds to wind down before the main thread is
            // released.
            System.Threading.Thread.Sleep(2000);

            Logger.logMessage("computer backup service stopped", Logger.LogFile.service);

            // Makes WaitOne in ServiceMain return true so its loop breaks; Join then caps the wait
            // at 10 seconds so OnStop cannot hang.
            m_shutdownEvent.Set();
            m_thread.Join(10000);

            base.OnStop();
        }

        /// <summary>
        /// Runs Updater.exe from the application folder with the argument "service" and blocks
        /// until it exits. Exit code 1 makes the remoting command object signal clients that the
        /// application was updated. It does nothing if the application folder is missing, and the
        /// process is disposed in finally whether or not it started.
        /// </summary>
        void _taskScheduler_SoftwareUpdateDue(EventArgs e)
        {
            string updatePath = SystemInfo.getAppPath();
            if(!System.IO.Directory.Exists(updatePath))
                return;

            string updater = System.IO.Path.Combine(updatePath, "Updater.exe");

            Logger.logMessage("Starting software update...", Logger.LogFile.service);
            
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.FileName = updater;
            p.StartInfo.Arguments = "service";
            try
            {
                p.Start();
                p.WaitForExit();
                int ret = p.ExitCode;
                if (ret == 1)
                    SingleInstanceServers.commands.signalApplicationUpdated();
            }
            catch (Exception f)
            {
                Logger.logException(f, Logger.LogFile.service);
            }
            finally
            {
                p.Dispose();
            }
        }

        /// <summary>
        /// Single entry point for every backup start: schedule, remote command and push message.
        /// The lock stops two triggers from each creating a BackupAsync, and a run already in
        /// progress makes the call return without starting another.
        /// </summary>
        void _taskScheduler_ScheduledBackupDue(EventArgs e)
        {
            lock (_backupLock)
            {
                if(_backup != null && _backup.isRunning())
                    return;

                // A fresh BackupAsync is created for each run and handed to the scheduler, so the
                // scheduler's pause and resume events act on the current run.
                _backup = new BackupAsync(new SharedStack.RemoteData.Backup.RemotingBackupProgressReporter(), SingleInstanceServers.backupProgress);
                _taskScheduler._backup = _backup;

                // A NO_SUBSCRIPTION result is reported to clients as a license error; other return
                // codes are not acted on here.
                if(_backup.runBackup(false) == RunBackupReturnCode.NO_SUBSCRIPTION)
                {
                    SingleInstanceServers.commands.signalLicenseError();
                }
            }
        }

        /// <summary>
        /// Wraps the shared backup entry point so that exceptions are logged instead of reaching
        /// the remoting caller.
        /// </summary>
        public void _remoteCommands_StartBackup(object sender, EventArgs e)
        {
            try
            {
                _taskScheduler_ScheduledBackupDue(e);
            }
            catch (Exception f)
            {
                Logger.logException(f, Logger.LogFile.service);
            }
        }

        /// <summary>
        /// Acts only while a backup is running; any exception is swallowed.
        /// </summary>
        public void _remoteCommands_StopBackup(object sender, EventArgs e)
        {
            try
            {
                if (_backup != null && _backup.isRunning())
                {
                    _backup.stopBackup();
                }
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Resume is sent only while isRunning is true, so a backup that is not running is left as
        /// it is.
        /// </summary>
        public void _remoteCommands_ResumeBackup(object sender, EventArgs e)
        {
            try
            {
                if (_backup != null && _backup.isRunning())
                {
                    _backup.resumeBackup();
                }
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Acts only while a backup is running; any exception is swallowed.
        /// </summary>
        public void _remoteCommands_PauseBackup(object sender, EventArgs e)
        {
            try
            {
                if (_backup != null && _backup.isRunning())
                {
                    _backup.pauseBackup();
                }
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Reloads performance preferences after a client changed them; failures are ignored.
        /// </summary>
        public void _remoteCommands_ClientChangedPerformanceSettings(object sender, EventArgs e)
        {
            try
            {
                SharedStack.RemoteData.Backup.PerformanceMonitor.refreshPreferences();
            }
            catch (Exception f)
            {
            }
        }

       
        /// <summary>
        /// Performs startup in a fixed order: assembly resolver, settings mode, one-time updates,
        /// remoting servers, command handlers, then the sync components, backup and scheduler,
        /// timers and the update check. After that it loops until the shutdown event is set.
        /// </summary>
        public void ServiceMain()
        {
            Logger.logMessage("initializing services...", Logger.LogFile.service);
            try
            {
                // Registered first so that assemblies such as SQLite, loaded by later steps, are
                // found in the paths listed in dlls.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }
            try
            {
                Settings.settingsConsumer = SettingsConsumer.Client;
            }
            catch (Exception e)
            {
            }

            Logger.logMessage("Running onetime updates...", Logger.LogFile.service);
            try
            {
                OnceOnlyUpdates.runOnceOnlyUpdates();
            }
            catch (Exception e)
            {
            }

            try
            {
                // Raises ServicePointManager's limit on concurrent HTTP connections per host to
                // 100, so parallel transfers are not held back by the default limit.
                System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            }
            catch (Exception f)
            {
            }

            Logger.logMessage("Starting remoting services...", Logger.LogFile.service);
            try
            {
                // The remoting servers must be running before their commands object is read and
                // hooked below.
                SingleInstanceServers.startAllServers();
            }
            catch (Exception e)
            {
                Logger.logMessage("error starting single instance servers", Logger.LogFile.service);
                Logger.logException(e, Logger.LogFile.service);
            }

            Logger.logMessage("Getting remoting commands...", Logger.LogFile.service);
            try
            {
                _remoteCommands = SingleInstanceServers.commands;
            }
            catch (Exception e)
            {
                Logger.logMessage("error getting remote command object", Logger.LogFile.service);
                Logger.logException(e, Logger.LogFile.service);
            }

            Logger.logMessage("hooking command events...", Logger.LogFile.service);
            try
            {
                if (_remoteCommands == null)
                {
                    Logger.logMessage("remoteCommands object was null", Logger.LogFile.user_interface);
                }
                // Routes client requests to the handlers below; StartBackup goes through the same
                // locked entry point as scheduled backups.
                _remoteCommands.StartBackup.addHandler(_remoteCommands_StartBackup);
                _remoteCommands.StopBackup.addHandler(_remoteCommands_StopBackup);
                _remoteCommands.PauseBackup.addHandler(_remoteCommands_PauseBackup);
                _remoteCommands.ResumeBackup.addHandler(_remoteCommands_ResumeBackup);
                _remoteCommands.ClientChangedPerformanceSettings.addHandler(_remoteCommands_ClientChangedPerformanceSettings);
            }
            catch (Exception e)
            {
                Logger.logMessage("error adding remote event handlers", Logger.LogFile.service);
                Logger.logException(e, Logger.LogFile.service);
            }

            Logger.logMessage("computer backup service started", Logger.LogFile.service);

            bool bShuttingDown = false;

            string sync_path = "";
            try
            {
                // If the lookup fails, sync_path stays empty; Directory.Exists returns false for
                // an empty string, so the service takes the "Sync folder unavailable" branch.
                sync_path = Settings.GetSetting(Settings.SettingKey.SyncFolder).value;
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }
            // Reset to false on every start.
            KVStore.SetValue(KVStore.KVKey.CLIENT_INDEX_COMPLETE, Boolean.FalseString);
            ALTANIXClient.startCacheCleanTimer();

            if(System.IO.Directory.Exists(sync_path))
            {
                try
                {
					KVStore.SetValue(KVStore.KVKey.SYNC_STATUS,"Initializing sync folder");
                    QueueMarshall queueMarshall = new QueueMarshall(Initiator.Client_Service);
                    try
                    {
                        // Clears all queues before the processors start; the marshall is disposed
                        // in finally even if clearing throws.
                        queueMarshall.clearAllQueues();
                    }
                    finally
                    {
                        queueMarshall.Dispose();
                    }
                
                    _upQueueProcessor = new UpQueueProcessor();
                    _downQueueProcessor = new DownQueueProcessor();
                    _upQueueProcessor.startUpQueueProcessor();
                    _downQueueProcessor.startDownQueueProcessor();

                    _eventor = new Eventor();
                    _eventor.startListening(sync_path);

                    _indexer = new Indexer();
                    // The completion handler is attached before the first pass starts so that its
                    // completion is not missed. With _indexer already set, startIndexing takes its
                    // isRunning branch.
                    _indexer.IndexerComplete += new Indexer.IndexerCompleteEvent(_indexer_IndexerComplete);
                    startIndexing();

                }
                catch (Exception e)
                {
                    Logger.logException(e, Logger.LogFile.service);
                }
                
                try
                {
                    // Handlers are attached here, but the listener starts only after the channel
                    // and license checks below.
                    _pushListener = new PushListener(PUSH_SUBSCRIBE_KEY);
                    _pushListener.SyncNotifyMessageReceived += new PushListener.SyncNotifyMessageReceivedEventArgs(_pushListener_SyncNotifyMessageReceived);
                    _pushListener.LogRequestMessageReceived += new PushListener.LogRequestMessageReceivedEventArgs(_pushListener_LogRequestMessageReceived);
				    _pushListener.RunRepairMessageReceived +=new PushListener.RunRepairMessageReceivedEventArgs(_pushListener_RunRepairMessageReceived);
					_pushListener.RemoteBackupStartMessageReceived += new PushListener.RemoteBackupStartMessageReceivedEventArgs(_pushListener_RemoteBackupStartMessageReceived);
                }
                catch (Exception e)
                {
                    Logger.logException(e, Logger.LogFile.service);
                }

                string channel = Settings.GetSetting(Settings.SettingKey.DeviceChannel).value;
                // Push starts only when a device channel is configured and the plan is not a trial
                // that fails the sync license check. For example, a plan "Trial" lowercases to
                // "trial"; if syncLicenseCheck returns false, neither the listener nor the
                // missed-request check starts.
                if (!String.IsNullOrEmpty(channel))
                {
                    bool doNotStartSignal = false;
                    string plan = Settings.GetSetting(Settings.SettingKey.SubscriptionPlan).value;
                    if (plan.ToLower().Contains("trial") && !ResourceLimits.ResourceLimits.syncLicenseCheck())
                    {
                        doNotStartSignal = true;
                    }
                    if (!doNotStartSignal)
                    {
                        // Replays requests that may have been sent while the service was not
                        // listening, on a background thread.
                        checkMissedPushRequestsAsync();
                        _pushListener.start(channel, PushType.Ccube);
                    }
                }

                try
                {
                    // 1000 * 60 * 30 = 1,800,000 ms, so the timer fires every 30 minutes;
                    // syncAsync also runs once right away for an initial sync.
                    _syncTimer = new System.Timers.Timer(1000 * 60 * 30);
                    _syncTimer.Elapsed += new System.Timers.ElapsedEventHandler(_syncTimer_Elapsed);
                    _syncTimer.Start();
                    syncAsync();
                }
                catch (Exception e)
                {
                    Logger.logException(e, Logger.LogFile.service);
                }
            }
            else
            {
				KVStore.SetValue(KVStore.KVKey.SYNC_STATUS,"Sync folder unavailable");
            }

            try
            {
                // Created whether or not the sync folder exists. enabled is set last, after all
                // scheduler events are hooked.
                _backup = new BackupAsync(new SharedStack.RemoteData.Backup.RemotingBackupProgressReporter(), SingleInstanceServers.backupProgress);
                _taskScheduler = new TaskScheduler(_backup);
                _taskScheduler.ScheduledBackupDue += new TaskScheduler.ScheduledBackupDueEvent(_taskScheduler_ScheduledBackupDue);
                _taskScheduler.SoftwareUpdateDue += new TaskScheduler.SoftwareUpdateDueEvent(_taskScheduler_SoftwareUpdateDue);
                _taskScheduler.BackupShouldPause += new EventHandler(_taskScheduler_BackupShouldPause);
                _taskScheduler.BackupShouldResume += new EventHandler(_taskScheduler_BackupShouldResume);
                _taskScheduler.enabled = true;
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
            }

            try
            {
                _userResourceTimer = new System.Timers.Timer();
                // 1000 * 3600 = 3,600,000 ms, so a device poll and a settings import run every
                // hour.
                _userResourceTimer.Interval = (1000 * 3600);
                _userResourceTimer.Elapsed += new System.Timers.ElapsedEventHandler(_userResourceTimer_Elapsed);
                _userResourceTimer.Enabled = true;
                _userResourceTimer.Start();
            }
            catch (Exception f)
            {
                Logger.logException(f, Logger.LogFile.service);
            }

            try
            {
                // Runs synchronously on this thread, so the main loop does not start until
                // Updater.exe has exited.
                _taskScheduler_SoftwareUpdateDue(null);
            }
            catch (Exception f)
            {
                Logger.logException(f, Logger.LogFile.service);
            }

            setDeviceOnline();
            try
            {
                while (true)
                {
                    // Returns true when the shutdown event is set and false after the 10-second
                    // timeout; on false, Execute runs once.
                    bShuttingDown = this.m_shutdownEvent.WaitOne(m_delay, true);

                    if (bShuttingDown)
                        break;

                    // Perform work
                    Execute();
                }
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.service);
                // A failure in the loop restarts the service through OnStart, which creates a new
                // shutdown event and a new main thread.
                OnStart(startArgs);
            }
        }

		/// <summary>
		/// Stores the request timestamp before starting the backup, so checkMissedPushRequests
		/// treats this request as handled and does not replay it.
		/// </summary>
		void _pushListener_RemoteBackupStartMessageReceived(object sender, RemoteBackupStartMessage e)
        {
            try
            {
                Settings.SetValue(Settings.SettingKey.LAST_REMOTE_BACKUP_START_REQUESTED, e.timestamp.ToString());
                _taskScheduler_ScheduledBackupDue(null);
            }
            catch (Exception f)
            {
                Logger.logException(f, Logger.LogFile.service);
            }
        }

		/// <summary>
		/// Logs Windows Forms thread exceptions and restarts through OnStart; failures in either
		/// step are ignored.
		/// </summary>
		void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Logger.logMessage("trapped unhandled thread exception", Logger.LogFile.service);
                Logger.logException(e.Exception, Logger.LogFile.service);
            }
            catch (Exception f)
            {
            }
			try
            {
                OnStart(startArgs);
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Starts a repair only when the message timestamp, as a string, differs from the stored
        /// LAST_REPAIR_TOOL_RUN value. The same message therefore does not run twice.
        /// </summary>
        void _pushListener_RunRepairMessageReceived(object sender, RunRepairRequestMessage e)
        {
            try
            {
                if (Settings.GetSetting(Settings.SettingKey.LAST_REPAIR_TOOL_RUN).value != e.timestamp.ToString())
                {
                    Logger.logMessage("RTool tstamp " + Settings.GetSetting(Settings.SettingKey.LAST_REPAIR_TOOL_RUN).value + " <> " + e.timestamp.ToString(), Logger.LogFile.repair);
                    SharedStack.RepairTool.RepairToolDownloader.RunRepairAsync(e.repair_type, e.timestamp);
                }
            }
            catch (Exception f)
            {
            }   
        }

        void _pushListener_LogRequestMessageReceived(object sender, LogRequestMessage e)
        {
            sendLogsAsync(e);
        }

        /// <summary>
        /// Allows one log-sending thread at a time; a request that arrives while one is alive is
        /// dropped, not queued.
        /// </summary>
        private void sendLogsAsync(LogRequestMessage logRequest)
        {
            try
            {
                if (_logSendThread != null && _logSendThread.IsAlive)
                    return;
                _logSendThread = new Thread(new ParameterizedThreadStart(sendLogs));
                _logSendThread.Start(logRequest);
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Moves the history queries off the startup thread so ServiceMain is not held up by them.
        /// </summary>
        private void checkMissedPushRequestsAsync()
        {
            try
            {
                Thread t = new Thread(new ThreadStart(checkMissedPushRequests));
                t.Start();
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Uses a second PushListener to fetch the latest log, repair and remote-start messages for
        /// the channel, and replays any not yet handled. Each replay goes through the same handler
        /// and timestamp checks as live messages.
        /// </summary>
        private void checkMissedPushRequests()
        {
            try
            {
                PushListener listenerClone = new PushListener(PUSH_SUBSCRIBE_KEY);
                string channel = Settings.GetSetting(Settings.SettingKey.DeviceChannel).value;
                LogRequestMessage logRequest = listenerClone.getMostRecentLogRequest(channel);
                if(logRequest == null)
                {
                    Logger.logMessage("no recent log requests", Logger.LogFile.service);
                }
                else
                {
                    Logger.logMessage("recent log request time: " + logRequest.timestamp, Logger.LogFile.service);
                    int lastLogSendRequestProcess = 0;
                    // If the setting is missing or not a number, TryParse leaves 0, which is
                    // treated as "never processed".
                    Int32.TryParse(Settings.GetSetting(Settings.SettingKey.LAST_LOG_SEND_REQUEST_PROCESSED).value, out lastLogSendRequestProcess);
                    // For example, a stored value of 100 and a request timestamp of 250 send the
                    // logs; a stored value of 250 skips them.
                    if (lastLogSendRequestProcess == 0 || lastLogSendRequestProcess < logRequest.timestamp)
                        sendLogsAsync(logRequest);
                }
                RunRepairRequestMessage repairRequest = listenerClone.getMostRecentRepairRequest(channel);
                if(repairRequest != null)
                {
                    Logger.logMessage("collected RTool request from push history", Logger.LogFile.service);
                    _pushListener_RunRepairMessageReceived(this, repairRequest);
                }
				RemoteBackupStartMessage startRequest = listenerClone.getMostRecentRemoteStartMessage(channel);
				if (startRequest != null)
				{
					if (Settings.GetSetting(Settings.SettingKey.LAST_REMOTE_BACKUP_START_REQUESTED).value != startRequest.timestamp.ToString())
					{
						_pushListener_RemoteBackupStartMessageReceived(this, startRequest);
					}
				}
            }
            catch (Exception f)
            {
                Logger.logException(f, Logger.LogFile.service);
            }
        }

        /// <summary>
        /// Runs on the thread started by sendLogsAsync. It ignores requests meant for another
        /// device; the local ID is lowercased but the request's device_id is compared as sent.
        /// </summary>
        private void sendLogs(Object param)
        {
            Logger.logMessage("auto sending logs", Logger.LogFile.service);
            try
            {
                if (param == null)
                    return;
                LogRequestMessage logRequest = param as LogRequestMessage;
                if (Settings.GetSetting(Settings.SettingKey.DeviceId).value.ToLower() != logRequest.device_id)
                {
                    return;
                }
                if (LogZip.sendLogs(logRequest))
                {
                    // A zero timestamp is stored as "1", because checkMissedPushRequests treats a
                    // stored 0 as "never processed" and would send the logs again.
                    Settings.SetValue(Settings.SettingKey.LAST_LOG_SEND_REQUEST_PROCESSED, logRequest.timestamp == 0 ? "1" : logRequest.timestamp.ToString());
                    Logger.logMessage("log send success", Logger.LogFile.service);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread every 30 minutes; syncAsync's lock guards it against
        /// overlapping the push-triggered path.
        /// </summary>
        void _syncTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            syncAsync();
        }

        /// <summary>
        /// Imports settings when the message has the settings flag and either names no device or
        /// names this one exactly. Separately, when the sync flag is set, it records the tick count
        /// and starts a sync.
        /// </summary>
        void _pushListener_SyncNotifyMessageReceived(object sender, SyncNotifyMessage e)
        {
            try
            {
                if (e.settings == true)
                {
                    if (String.IsNullOrEmpty(e.device_id) || e.device_id == Settings.GetSetting(Settings.SettingKey.DeviceId).value)
                    {
                        Settings.Import(Settings.ImportFlags.All);
                    }
                }
            }
            catch (Exception f)
            {
            }
            if(e.sync)
            {
                // sync() reads this tick count to choose the argument it passes to the syncer.
                lastSyncPushMessage = Environment.TickCount;
                syncAsync();
            }
        }

        private void syncAsync()
        {
            // The lock makes the alive check and the thread start one atomic step; a call while a
            // sync is running returns without queuing another.
            lock (_syncLock)
            {
                if (_syncThread != null && _syncThread.IsAlive)
                {
                    return;
                }
                try
                {
                    _syncThread = new Thread(new ThreadStart(this.sync));
                    _syncThread.Start();
                }
                catch (Exception e)
                {
                }   
            }
        }

        /// <summary>
        /// Passes true to the syncer when at least 30 minutes have passed since the last
        /// push-requested sync, and false otherwise. For example, a push 60,000 ms ago gives false.
        /// With no push yet, the baseline is 0, so during the first 30 minutes of system uptime
        /// false is passed.
        /// </summary>
        private void sync()
        {
            try
            {
                SharedStack.Sync.IInSyncer inSyncer = new SharedStack.Sync.InSyncer();
                // The uint casts make the subtraction wrap correctly when TickCount overflows. For
                // example, last = 2,147,482,648 and now = int.MinValue + 1000 give a uint value of
                // 2,147,484,648, so the difference is 2000 ms.
                if(((uint)Environment.TickCount - (uint)lastSyncPushMessage) >= (1000 * 60 * 30)) //30 minutes
                {
                    inSyncer.sync(true);
                }
                else
                {
                    inSyncer.sync(false);
                }
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.sync);
            }
        }

        /// <summary>
        /// Resumes only a paused backup, so repeated scheduler events have no effect.
        /// </summary>
        void _taskScheduler_BackupShouldResume(object sender, EventArgs e)
        {
            if (_backup != null && _backup.isPaused)
            {
                _backup.resumeBackup();
            }
        }

        /// <summary>
        /// Pauses only a backup that is not already paused.
        /// </summary>
        void _taskScheduler_BackupShouldPause(object sender, EventArgs e)
        {
            if (_backup != null && !_backup.isPaused)
            {
                _backup.pauseBackup();
            }
        }
		

        /// <summary>
        /// Logs the exception, stops the remoting servers, indexer, queue processors, sync timer
        /// and backup one by one, waits a second and restarts through OnStart. Each step has its
        /// own try because any of these fields may be null.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Logger.logException(e.ExceptionObject as Exception, Logger.LogFile.service);
            }
            catch (Exception f)
            {
            }

            try
            {
                SingleInstanceServers.stopAllServers();
            }
            catch (Exception f)
            {
            }

            try
            {
                _indexer.abortIndexing();
                _indexer.Dispose();
            }
            catch
            {
            }

            try
            {
                _downQueueProcessor.abort();
            }
            catch (Exception f)
            {
            }

            try
            {
                _upQueueProcessor.abort();
            }
            catch
            {
            }

            try
            {
                _syncTimer.Dispose();
            }
            catch
            {
            }

            try
            {
                _backup.stopBackup();
                // Cleared so the next backup trigger creates a fresh BackupAsync.
                _backup = null;
            }
            catch
            {
            }

            try
            {
                System.Threading.Thread.Sleep(1000);
                Logger.logMessage("recovering from unhandled exception...", Logger.LogFile.service);
            }
            catch
            {
            }

            try
            {
                OnStart(startArgs);
            }
            catch (Exception f)
            {
            }
        }

        private static bool Is64Bit
        {
            // IntPtr is 8 bytes in a 64-bit process and 4 in a 32-bit one.
            get { return Marshal.SizeOf(typeof(IntPtr)) == 8; }
        }

        /// <summary>
        /// Matches only the simple name. For example, "System.Data.SQLite, Version=...,
        /// Culture=neutral" yields "System.Data.SQLite" and loads from the x86 folder, or the x64
        /// folder in a 64-bit process. Names not in dlls return null, leaving resolution to the
        /// runtime.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            foreach (var dll in dlls)
            {
                if (new AssemblyName(args.Name).Name == dll.Key)
                {
                    string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    path = System.IO.Path.GetDirectoryName(path);
                    path = System.IO.Path.Combine(path, dll.Value);
                    if (Is64Bit && (dll.Key == "System.Data.SQLite"))
                    {
                        path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        path = System.IO.Path.Combine(path, @"x64\System.Data.SQLite.dll");
                    }
                    return Assembly.LoadFrom(path);
                }
            }

            return null;
        }

        /// <summary>
        /// Fires hourly and sends a device poll on the thread pool, then imports settings on the
        /// timer thread.
        /// </summary>
        private void _userResourceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            setDeviceOnline();
            grabEssentialUserResources();
        }

        private void grabEssentialUserResources()
        {
            Settings.Import(Settings.ImportFlags.All);
        }

        private void setDeviceOnline()
        {
            try
            {
                // Queues the object-taking overload so the network poll does not block the caller.
                ThreadPool.QueueUserWorkItem(new WaitCallback(setDeviceOnline));
            }
            catch (Exception f)
            {
                Logger.logMessage("failed to start sendDviceOnline background task", Logger.LogFile.service);
            }
        }

        private void setDeviceOnline(Object o)
        {
            try
            {
                ALTANIXClient client = new ALTANIXClient(SystemInfo.getResourceDir(), EvveLio.Request.RequestObjects.DataSet.none, true);
                client.sendDevicePoll();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// With waitForThread false, as used by the completion handler, a new pass starts without
        /// checking isRunning, and SYNC_STATUS is set to "Indexing...". Otherwise a running indexer
        /// only sets _reIndexRequired, and an idle one starts a pass without changing SYNC_STATUS.
        /// For example, a call during a pass sets the flag, and on completion another pass runs.
        /// </summary>
        private void startIndexing(bool waitForThread=true)
        {
            try
            {
                if (_indexer == null || !waitForThread)
                {
                    KVStore.SetValue(KVStore.KVKey.SYNC_STATUS, "Indexing...");
                    _reIndexRequired = false;
                    if(_indexer == null)
                        _indexer = new Indexer();
                    _indexer.startIndexing();
                }
                else
                {
                    if (!_indexer.isRunning())
                    {
                        if (_indexer == null)
                            _indexer = new Indexer();
                        _reIndexRequired = false;
                        _indexer.startIndexing();
                    }
                    else
                    {
                        _reIndexRequired = true;
                    }
                }
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Runs when an indexing pass ends: it either starts the pass that was requested while
        /// indexing was busy, or reports the sync folder as up to date.
        /// </summary>
        private void _indexer_IndexerComplete(object sender, EventArgs e)
        {
            try
            {
                if (_reIndexRequired)
                {
                    Logger.logMessage("reindex required", Logger.LogFile.index);
                    startIndexing(false);
                }
                else
                {
                    Logger.logMessage("signaling indexer complete", Logger.LogFile.index);
                    KVStore.SetValue(KVStore.KVKey.SYNC_STATUS, "Sync folder files up to date");
                }
            }
            catch(Exception f)
            {
                Logger.logException(f, Logger.LogFile.sync);
            }
        }

        /// <summary>
        /// Hook called on each 10-second loop iteration; the loop ignores the return value, and the
        /// base version does nothing.
        /// </summary>
        protected virtual int Execute()
        {
            return 0;
        }
    }
}

/// <summary>
/// RunInstaller(true) lets installer tools find this class. It registers the service under the name
/// "RalraRex" to run as LocalSystem and start automatically at boot.
/// </summary>
[RunInstallerAttribute(true)]
public class RalraRexServiceInstaller : Installer
{
    private ServiceProcessInstaller processInstaller;
    private ServiceInstaller serviceInstaller;

    public RalraRexServiceInstaller()
    {
        
        processInstaller = new ServiceProcessInstaller();
        serviceInstaller = new ServiceInstaller();

        processInstaller.Account = ServiceAccount.LocalSystem;
        serviceInstaller.StartType = ServiceStartMode.Automatic;
        serviceInstaller.ServiceName = "RalraRex";
        serviceInstaller.DisplayName = "Computer Backup (BeldaTia Backup)";
        serviceInstaller.Description = "This service is responsible for backing up your computer to a remote location.";

        Installers.Add(serviceInstaller);
        Installers.Add(processInstaller);
    }
}
