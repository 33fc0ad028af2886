using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalraRex.Utilities;

namespace RalraRex.Push
{
    public enum PushType { Ccube, PERSONAL }

    public class SyncNotifyMessage
    {
        public bool settings;
        public bool sync;
        public string device_id = "";
    }

    public class LogRequestMessage
    {
        public string device_id = "";
        public long timestamp;
    }

    public class RunRepairRequestMessage
    {
        public string repair_type = "";
        public long timestamp;
    }

    public class RemoteBackupStartMessage
    {
        public long timestamp;
    }

    public class OpenFolderMessage
    {
        public string device_id = "";
        public string resource_id = "";
    }

    /// <summary>
    /// Listens on a channel of the push service. Each message is a JSON object whose "type"
    /// (sync_notify, log_request, run_repair, remote_backup_start, open_folder) says which message
    /// class it decodes into and which event it raises.
    /// </summary>
    public class PushListener
    {
        private const string PUSH_HOST = "push.storage.example";

        public delegate void SyncNotifyMessageReceivedEventArgs(object sender, SyncNotifyMessage e);
        public delegate void LogRequestMessageReceivedEventArgs(object sender, LogRequestMessage e);
        public delegate void RunRepairMessageReceivedEventArgs(object sender, RunRepairRequestMessage e);
        public delegate void RemoteBackupStartMessageReceivedEventArgs(object sender, RemoteBackupStartMessage e);
        public delegate void OpenFolderMessageReceivedEventArgs(object sender, OpenFolderMessage e);

        public event SyncNotifyMessageReceivedEventArgs SyncNotifyMessageReceived;
        public event LogRequestMessageReceivedEventArgs LogRequestMessageReceived;
        public event RunRepairMessageReceivedEventArgs RunRepairMessageReceived;
        public event RemoteBackupStartMessageReceivedEventArgs RemoteBackupStartMessageReceived;
        public event OpenFolderMessageReceivedEventArgs OpenFolderMessageReceived;

        private readonly string _subscribeKey;
        private volatile bool _running;
        private Thread _listenThread;

        public PushListener(string subscribeKey)
        {
            _subscribeKey = subscribeKey;
        }

        public void start(string channel, PushType type)
        {
            _running = true;
            _listenThread = new Thread(() => listen(channel));
            _listenThread.Name = "PushListener " + type;
            _listenThread.IsBackground = true;
            _listenThread.Start();
        }

        public void stop()
        {
            _running = false;
        }

        public LogRequestMessage getMostRecentLogRequest(string channel)
        {
            return mostRecent<LogRequestMessage>(channel, "log_request");
        }

        public RunRepairRequestMessage getMostRecentRepairRequest(string channel)
        {
            return mostRecent<RunRepairRequestMessage>(channel, "run_repair");
        }

        public RemoteBackupStartMessage getMostRecentRemoteStartMessage(string channel)
        {
            return mostRecent<RemoteBackupStartMessage>(channel, "remote_backup_start");
        }

        private T mostRecent<T>(string channel, string type) where T : class
        {
            JObject message = ((JArray)get("history/" + Uri.EscapeDataString(channel) + "?count=100")["messages"])
                .Select(m => m["message"] as JObject)
                .LastOrDefault(m => m != null && (string)m["type"] == type);
            return message == null ? null : message.ToObject<T>();
        }

        private void listen(string channel)
        {
            string timetoken = "";
            while (_running)
            {
                try
                {
                    JObject reply = get("subscribe/" + Uri.EscapeDataString(channel) + "?timeout=30&tt=" + timetoken);
                    timetoken = (string)reply["timetoken"];
                    foreach (JToken item in (JArray)reply["messages"] ?? new JArray())
                    {
                        if (_running)
                            dispatch(item["message"] as JObject);
                    }
                }
                catch (Exception e)
                {
                    Logger.logException(e, Logger.LogFile.service);
                    Thread.Sleep(5000);
                }
            }
        }

        private void dispatch(JObject message)
        {
            if (message == null)
                return;
            Logger.logMessage("push message: " + message.ToString(Formatting.None), Logger.LogFile.service);
            switch ((string)message["type"])
            {
                case "sync_notify":
                    if (SyncNotifyMessageReceived != null)
                        SyncNotifyMessageReceived(this, message.ToObject<SyncNotifyMessage>());
                    break;
                case "log_request":
                    if (LogRequestMessageReceived != null)
                        LogRequestMessageReceived(this, message.ToObject<LogRequestMessage>());
                    break;
                case "run_repair":
                    if (RunRepairMessageReceived != null)
                        RunRepairMessageReceived(this, message.ToObject<RunRepairRequestMessage>());
                    break;
                case "remote_backup_start":
                    if (RemoteBackupStartMessageReceived != null)
                        RemoteBackupStartMessageReceived(this, message.ToObject<RemoteBackupStartMessage>());
                    break;
                case "open_folder":
                    if (OpenFolderMessageReceived != null)
                        OpenFolderMessageReceived(this, message.ToObject<OpenFolderMessage>());
                    break;
            }
        }

        private JObject get(string path)
        {
            string url = Website.getProtocolString() + "://" + PUSH_HOST + "/push/" + path + (path.Contains("?") ? "&" : "?") + "key=" + Uri.EscapeDataString(_subscribeKey);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = null;
            request.Timeout = 60 * 1000;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return JObject.Parse(reader.ReadToEnd());
        }
    }
}
