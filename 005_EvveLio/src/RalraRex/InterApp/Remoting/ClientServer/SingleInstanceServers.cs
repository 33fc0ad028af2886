using System.Collections;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using RalraRex.InterApp.Remoting.RemotedObjects;
using SharedStack.InterApp.Remoting.RemotedObjects;

namespace RalraRex.InterApp.Remoting.ClientServer
{
    /// <summary>
    /// Publishes the service's remoted objects to the windows over TCP on loopback.
    /// </summary>
    public static class SingleInstanceServers
    {
        public const int port = 47917;
        private static TcpChannel channel;

        public static RemoteCommands commands { get; private set; }
        public static RemoteBackupProgress backupProgress { get; private set; }

        public static void startAllServers()
        {
            if (channel != null)
                return;
            commands = new RemoteCommands();
            backupProgress = new RemoteBackupProgress();

            Hashtable props = new Hashtable();
            props["name"] = "RalraRexServer";
            props["port"] = port;
            props["bindTo"] = IPAddress.Loopback.ToString();
            channel = new TcpChannel(props, new BinaryClientFormatterSinkProvider(), fullFilter());
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(commands, "commands");
            RemotingServices.Marshal(backupProgress, "backupProgress");
        }

        public static void stopAllServers()
        {
            if (channel == null)
                return;
            RemotingServices.Disconnect(commands);
            RemotingServices.Disconnect(backupProgress);
            channel.StopListening(null);
            ChannelServices.UnregisterChannel(channel);
            channel = null;
        }

        internal static BinaryServerFormatterSinkProvider fullFilter()
        {
            // Handlers handed over by the windows are delegates to their own objects.
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            return provider;
        }
    }
}
