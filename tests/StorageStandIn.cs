using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace RalraRex.Tests
{
    /// <summary>
    /// The storage server stand-in (StorageServer.exe, built into out/) on loopback port 80, where
    /// the client reaches it as svc.storage.example through the hosts entry. It keeps its state in
    /// a folder of its own; Dispose stops it and removes the folder. While another run holds the
    /// port, it waits for it, up to two minutes.
    /// </summary>
    public sealed class StorageStandIn : IDisposable
    {
        public const string HOST = "svc.storage.example";

        public readonly string dataFolder = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
        private Process _server;
        private readonly string[] _options;

        /// <param name="options">further options of the stand-in, e.g. "--trial-days", "30"</param>
        public StorageStandIn(params string[] options)
        {
            if (!Dns.GetHostAddresses(HOST).Contains(IPAddress.Loopback))
                throw new InvalidOperationException("add '127.0.0.1 " + HOST + "' to /etc/hosts");
            _options = options;
            start();
        }

        /// <summary>
        /// Starts the stand-in on what it holds, also again after stop.
        /// </summary>
        public void start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "StorageServer.exe");
            DateTime giveUp = DateTime.UtcNow.AddMinutes(2);
            while (true)
            {
                ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" --quiet --prefix http://127.0.0.1:80/ --data \"" + dataFolder + "\" " + String.Join(" ", _options));
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                _server = Process.Start(info);
                string line = _server.StandardOutput.ReadLine();
                if (line != null && line.StartsWith("StorageServer listening"))
                    return;

                string error = _server.StandardError.ReadToEnd();
                stop();
                if (!error.Contains("Address already in use") || DateTime.UtcNow > giveUp)
                {
                    Dispose();
                    throw new InvalidOperationException("the storage stand-in did not start: " + error);
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// What the server holds, as it last saved it.
        /// </summary>
        public JObject state()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "state.json")));
        }

        /// <summary>
        /// Holds the server (SIGSTOP: connections wait unanswered, as from a stalled server) or
        /// lets it go on.
        /// </summary>
        public void hold(bool held)
        {
            Process.Start("kill", (held ? "-STOP " : "-CONT ") + _server.Id).WaitForExit();
        }

        /// <summary>
        /// Stops the stand-in, as a server gone away; start brings it back.
        /// </summary>
        public void stop()
        {
            if (_server == null)
                return;
            try
            {
                if (!_server.HasExited)
                    _server.Kill();
            }
            catch (Exception)
            {
                // It ended by itself meanwhile.
            }
            _server.WaitForExit(10000);
            _server.Dispose();
            _server = null;
        }

        public void Dispose()
        {
            stop();
            if (Directory.Exists(dataFolder))
                Directory.Delete(dataFolder, true);
        }
    }
}
