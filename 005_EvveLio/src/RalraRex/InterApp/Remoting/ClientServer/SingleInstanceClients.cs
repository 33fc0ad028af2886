using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using RalraRex.InterApp.Remoting.RemotedObjects;
using SharedStack.InterApp.Remoting.RemotedObjects;

namespace RalraRex.InterApp.Remoting.ClientServer
{
    public class RemoteObject
    {
        public object remotedObject;
    }

    /// <summary>
    /// The windows' link to one of the service's remoted objects.
    /// </summary>
    public class SingleInstanceClient
    {
        public event EventHandler Connected;
        public RemoteObject remoteObject = new RemoteObject();
        private readonly Type type;
        private readonly string name;

        public SingleInstanceClient(Type type, string name)
        {
            this.type = type;
            this.name = name;
        }

        internal object getObject()
        {
            return Activator.GetObject(type, "tcp://localhost:" + SingleInstanceServers.port + "/" + name);
        }

        internal void connected(object proxy)
        {
            remoteObject.remotedObject = proxy;
            if (Connected != null)
                Connected(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Connects the windows to the service: keeps trying in the background until the service
    /// answers, then raises each client's Connected.
    /// </summary>
    public static class SingleInstanceClients
    {
        public static SingleInstanceClient commands;
        public static SingleInstanceClient backupProgress;
        private static TcpChannel channel;
        private static Thread connector;

        public static void initAllClients()
        {
            commands = new SingleInstanceClient(typeof(RemoteCommands), "commands");
            backupProgress = new SingleInstanceClient(typeof(RemoteBackupProgress), "backupProgress");
            registerChannel();
        }

        internal static void registerChannel()
        {
            if (channel != null)
                return;
            // Port 0 listens on a free port, so the service can call back the handlers.
            Hashtable props = new Hashtable();
            props["name"] = "RalraRexClient";
            props["port"] = 0;
            props["bindTo"] = System.Net.IPAddress.Loopback.ToString();
            channel = new TcpChannel(props, new BinaryClientFormatterSinkProvider(), SingleInstanceServers.fullFilter());
            ChannelServices.RegisterChannel(channel, false);
        }

        public static void connectClients()
        {
            connector = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        try
                        {
                            RemoteCommands remoteCommands = (RemoteCommands)commands.getObject();
                            RemoteCommands.BackupState probe = remoteCommands.backupState;
                            RemoteBackupProgress progress = (RemoteBackupProgress)backupProgress.getObject();
                            int files = progress.totalFiles;
                            commands.connected(remoteCommands);
                            backupProgress.connected(progress);
                            return;
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }
                catch (ThreadInterruptedException)
                {
                }
            });
            connector.IsBackground = true;
            connector.Start();
        }

        public static void stopAllClients()
        {
            if (connector != null)
                connector.Interrupt();
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }
    }

    /// <summary>
    /// Commands that never throw when the service can't be reached.
    /// </summary>
    public static class SafeClientCommands
    {
        public enum COMMAND { START_BACKUP, Start = START_BACKUP, STOP_BACKUP, PAUSE_BACKUP, RESUME_BACKUP, CLIENT_CHANGED_PERFORMANCE_SETTINGS }

        internal static RemoteCommands getCommands()
        {
            SingleInstanceClients.registerChannel();
            return (RemoteCommands)new SingleInstanceClient(typeof(RemoteCommands), "commands").getObject();
        }

        public static RemoteCommands.BackupState getBackupState()
        {
            try
            {
                return getCommands().backupState;
            }
            catch (Exception)
            {
                return RemoteCommands.BackupState.IDLE;
            }
        }
    }

    /// <summary>
    /// Sends one command to the service without blocking the caller.
    /// </summary>
    public class SingleCommanderClient
    {
        public void runCommandAsync(SafeClientCommands.COMMAND command)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    RemoteCommands remoteCommands = SafeClientCommands.getCommands();
                    switch (command)
                    {
                        case SafeClientCommands.COMMAND.START_BACKUP: remoteCommands.StartBackup.raise(); break;
                        case SafeClientCommands.COMMAND.STOP_BACKUP: remoteCommands.StopBackup.raise(); break;
                        case SafeClientCommands.COMMAND.PAUSE_BACKUP: remoteCommands.PauseBackup.raise(); break;
                        case SafeClientCommands.COMMAND.RESUME_BACKUP: remoteCommands.ResumeBackup.raise(); break;
                        case SafeClientCommands.COMMAND.CLIENT_CHANGED_PERFORMANCE_SETTINGS: remoteCommands.ClientChangedPerformanceSettings.raise(); break;
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
