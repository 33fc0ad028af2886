using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.Utilities;

namespace RalraRex.InterApp
{
    public static class ServiceStarter
    {
        /// <summary>
        /// Starts the backup service unless it runs: on Windows through the service manager,
        /// elsewhere with mono-service from the install folder, when nothing answers on the
        /// service's port. With wait, returns once it runs (at most 30 s).
        /// </summary>
        public static void startService(bool wait)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    using (ServiceController service = new ServiceController("RalraRex"))
                    {
                        if (service.Status != ServiceControllerStatus.Running)
                        {
                            service.Start();
                            if (wait)
                            {
                                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                            }
                        }
                    }
                    return;
                }
                if (listening())
                {
                    return;
                }
                Logger.logMessage("APP: starting the service", Logger.LogFile.APP);
                Process.Start("mono-service", "\"" + Path.Combine(SystemInfo.getAppPath(), "RalraRex.exe") + "\"");
                for (int i = 0; wait && i < 60 && !listening(); i++)
                {
                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }
        }

        private static bool listening()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, SingleInstanceServers.port);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
