using System;
using System.Collections.Generic;
using RalraRex.InterApp.InterAppDataClasses;

namespace RalraRex.InterApp.Remoting.RemotedObjects
{
    /// <summary>
    /// An event that lives in the service and takes handlers from either process over remoting.
    /// A handler that can no longer be reached (its window closed) is dropped.
    /// </summary>
    public class RemoteEvent<TArgs> : MarshalByRefObject where TArgs : EventArgs
    {
        private readonly List<EventHandler<TArgs>> handlers = new List<EventHandler<TArgs>>();

        public void addHandler(EventHandler<TArgs> handler)
        {
            lock (handlers)
                handlers.Add(handler);
        }

        public void raise(object sender, TArgs e)
        {
            EventHandler<TArgs>[] current;
            lock (handlers)
                current = handlers.ToArray();
            foreach (EventHandler<TArgs> handler in current)
            {
                try
                {
                    handler(sender, e);
                }
                catch (Exception)
                {
                    lock (handlers)
                        handlers.Remove(handler);
                }
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public class RemoteEvent : RemoteEvent<EventArgs>
    {
        public void addHandler(EventHandler handler)
        {
            addHandler(new EventHandler<EventArgs>(handler));
        }

        public void raise()
        {
            raise(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The service's command object: the windows send commands through it and hook the
    /// service's notifications on it.
    /// </summary>
    public class RemoteCommands : MarshalByRefObject
    {
        public enum BackupState { IDLE, RUNNING, PAUSED, STOPPED }

        private BackupState _backupState = BackupState.IDLE;

        // Commands from the windows, handled by the service.
        public readonly RemoteEvent StartBackup = new RemoteEvent();
        public readonly RemoteEvent StopBackup = new RemoteEvent();
        public readonly RemoteEvent PauseBackup = new RemoteEvent();
        public readonly RemoteEvent ResumeBackup = new RemoteEvent();
        public readonly RemoteEvent ClientChangedPerformanceSettings = new RemoteEvent();

        // Notifications from the service, handled by the windows.
        public readonly RemoteEvent BackupStateChanged = new RemoteEvent();
        public readonly RemoteEvent UpgradedFromTrial = new RemoteEvent();
        public readonly RemoteEvent ApplicationUpdated = new RemoteEvent();
        public readonly RemoteEvent LicenseError = new RemoteEvent();
        public readonly RemoteEvent<BackupCompleteArgs> BackupComplete = new RemoteEvent<BackupCompleteArgs>();
        public readonly RemoteEvent<FileTooLargeEventArgs> FileTooLarge = new RemoteEvent<FileTooLargeEventArgs>();
        public readonly RemoteEvent<SpaceIncreasedEventArgs> SpaceIncreased = new RemoteEvent<SpaceIncreasedEventArgs>();

        public BackupState backupState
        {
            get { return _backupState; }
            set
            {
                _backupState = value;
                BackupStateChanged.raise();
            }
        }

        public void signalApplicationUpdated()
        {
            ApplicationUpdated.raise();
        }

        public void signalLicenseError()
        {
            LicenseError.raise();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
