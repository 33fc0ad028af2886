// Stand-in for the storage API server's database and object store (svc.storage.example): accounts,
// devices, sessions, folders and files with their versions, the sync change log, backups, upload
// sessions, log-bucket credentials and push channels. Kept in memory, or, when a data folder is
// given, in <data>/state.json with every body (file data, partial uploads, log-bucket objects)
// as a file under <data>/bodies/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace StorageServer
{
    public class Account
    {
        public long id, partner_id;
        public string email, name, password_md5, sync_root;
        public DateTime created;
        public List<string> risk_files = new List<string>();
        public bool free_upgrade_requested;
    }

    public class Device
    {
        public string id, name, type, computer_identify, mac_address, motherboard_id, operating_system, app_version, backup_root, last_ip;
        public long account_id;
        public DateTime created, last_poll;
        public List<string> debug = new List<string>(), restores = new List<string>();
    }

    public class Session
    {
        public string token, secret, device_id;
        public long user_id;
        public DateTime created;
    }

    public class FileVersion
    {
        public int version;
        public string checksum, sighash, filename;
        public long size;
        public DateTime created;
        public bool active, register_sync;
    }

    public class Resource
    {
        public string id, parent_id, name, device_id, backup_id, device_path;
        public long account_id;
        public bool folder;
        public string state; // ResourceStatus names: initiated, active, deleted
        public string dataset; // backup, sync
        public DateTime created, modified;
        public List<FileVersion> versions = new List<FileVersion>();

        /// <summary>The latest version with data, else the latest one.</summary>
        public FileVersion current()
        {
            return versions.LastOrDefault(x => x.active) ?? versions.LastOrDefault();
        }
    }

    /// <summary>A sync event; its fields are ChangeLogItem's (SyncChangesResponse.cs).</summary>
    public class Change
    {
        public long account_id, file_size;
        public double microtime;
        public DateTime event_time;
        public string event_type; // SyncEvent names: create, update, delete, rename
        public string resource_id, parent_resource, resource_name, resource_type, current_state, checksum, source_id;
        public int version;
    }

    public class Backup
    {
        public string id, device_id, type, state, comment;
        public int percent;
        public long added_files, added_folders, changed_files, changed_folders;
        public bool initiated;
        public DateTime created, updated;
    }

    public class Upload
    {
        public string key, datakey, bucket;
        public bool resumable, done;
        public long account_id, received;
        public DateTime expires;
    }

    public class S3Key
    {
        public string key_id, secret_key, token;
        public long account_id;
        public DateTime expiry;
    }

    public class PushMessage
    {
        public long timetoken;
        public string message; // raw JSON
    }

    public class State
    {
        public long next_account_id = 1000, last_timetoken;
        public string server_secret;
        public double last_microtime;
        public Dictionary<long, Account> accounts = new Dictionary<long, Account>();
        public Dictionary<string, Device> devices = new Dictionary<string, Device>();
        public Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        public Dictionary<string, Resource> resources = new Dictionary<string, Resource>();
        public List<Change> changes = new List<Change>();
        public Dictionary<string, Backup> backups = new Dictionary<string, Backup>();
        public Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();
        public Dictionary<string, long> blobs = new Dictionary<string, long>(); // md5 -> size
        public Dictionary<string, S3Key> s3keys = new Dictionary<string, S3Key>();
        public Dictionary<string, List<PushMessage>> channels = new Dictionary<string, List<PushMessage>>();
    }

    /// <summary>
    /// The server's whole state. Every caller locks the Store object itself around reads and writes.
    /// </summary>
    public class Store
    {
        public State state;
        public readonly Bodies bodies;
        // (account, device) pairs whose sync events the other devices have not been told of yet.
        public readonly HashSet<Tuple<long, string>> unannounced = new HashSet<Tuple<long, string>>();
        private readonly string _stateFile;

        public Store(string dataDir)
        {
            if (dataDir != null)
            {
                Directory.CreateDirectory(dataDir);
                _stateFile = Path.Combine(dataDir, "state.json");
                bodies = new Bodies(Path.Combine(dataDir, "bodies"));
                if (File.Exists(_stateFile))
                    state = JsonConvert.DeserializeObject<State>(File.ReadAllText(_stateFile));
            }
            else
            {
                bodies = new Bodies(null);
            }
            if (state == null)
                state = new State();
            if (state.server_secret == null)
                state.server_secret = newId();
        }

        public void save()
        {
            if (_stateFile == null)
                return;
            string tmp = _stateFile + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(state, Formatting.Indented));
            if (File.Exists(_stateFile))
                File.Delete(_stateFile);
            File.Move(tmp, _stateFile);
        }

        public static string newId()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static string md5Hex(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
                return hex(md5.ComputeHash(data));
        }

        public static string md5Hex(Stream data)
        {
            using (MD5 md5 = MD5.Create())
                return hex(md5.ComputeHash(data));
        }

        public static string md5Hex(string s)
        {
            return md5Hex(Encoding.UTF8.GetBytes(s));
        }

        public static string hex(byte[] b)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte x in b)
                sb.Append(x.ToString("x2"));
            return sb.ToString();
        }

        public string hmac(string data)
        {
            using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(state.server_secret)))
                return hex(h.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }

        public static double unixTime(DateTime t)
        {
            return (t.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// Strictly increasing server microtime: Unix seconds in steps of 10 microseconds, so that 15
        /// significant digits (double.ToString() on .NET Framework) carry it whole.
        /// </summary>
        public double nextMicrotime()
        {
            double now = Math.Round(unixTime(DateTime.UtcNow), 5);
            state.last_microtime = Math.Max(now, Math.Round(state.last_microtime + 0.00001, 5));
            return state.last_microtime;
        }

        public Resource newResource(long accountId, string parentId, bool folder, string name, string dataset, string deviceId)
        {
            Resource r = new Resource
            {
                id = newId(), account_id = accountId, parent_id = parentId, folder = folder, name = name, state = "active",
                dataset = dataset, device_id = deviceId, created = DateTime.UtcNow, modified = DateTime.UtcNow
            };
            state.resources[r.id] = r;
            return r;
        }

        public IEnumerable<Resource> children(string parentId)
        {
            return state.resources.Values.Where(r => r.parent_id == parentId && r.state != "deleted");
        }

        /// <summary>Appends a sync event for the resource as it is now; returns its microtime.</summary>
        public double recordChange(Resource r, string eventType, string sourceDevice)
        {
            FileVersion v = r.folder ? null : r.current();
            Change c = new Change
            {
                account_id = r.account_id, microtime = nextMicrotime(), event_time = DateTime.UtcNow, event_type = eventType,
                resource_id = r.id, parent_resource = r.parent_id, resource_name = r.name,
                resource_type = r.folder ? "folder" : "file", current_state = r.state,
                file_size = v != null ? v.size : 0, checksum = v != null ? v.checksum : "", version = v != null ? v.version : 0,
                source_id = sourceDevice ?? "0"
            };
            state.changes.Add(c);
            unannounced.Add(Tuple.Create(c.account_id, c.source_id));
            return c.microtime;
        }

        /// <summary>
        /// Data with this MD5 has arrived: every file version waiting for it becomes active, and the
        /// file with it (recording a sync event where the version asked for one).
        /// </summary>
        public void blobArrived(string md5, long size)
        {
            state.blobs[md5] = size;
            foreach (Resource r in state.resources.Values.Where(x => !x.folder && x.state != "deleted").ToList())
            {
                foreach (FileVersion v in r.versions.Where(x => !x.active && x.checksum.ToLowerInvariant() == md5 && x.size == size))
                {
                    bool wasActive = r.state == "active";
                    v.active = true;
                    r.state = "active";
                    r.modified = DateTime.UtcNow;
                    if (v.register_sync)
                        recordChange(r, wasActive ? "update" : "create", r.device_id);
                }
            }
        }
    }

    /// <summary>
    /// Bodies by name ("blob/<md5>", "part/<upload key>", "s3/<bucket>/<key>"): in memory, or files
    /// under a folder (each part of the name escaped, "/" kept as folders).
    /// </summary>
    public class Bodies
    {
        private readonly string _dir;
        private readonly Dictionary<string, MemoryStream> _mem = new Dictionary<string, MemoryStream>();

        public Bodies(string dir)
        {
            _dir = dir;
        }

        private string path(string name)
        {
            string p = Path.Combine(new[] { _dir }.Concat(name.Split('/').Select(Uri.EscapeDataString)).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            return p;
        }

        public bool exists(string name)
        {
            lock (_mem)
                return _dir != null ? File.Exists(path(name)) : _mem.ContainsKey(name);
        }

        public long length(string name)
        {
            lock (_mem)
                return !exists(name) ? 0 : _dir != null ? new FileInfo(path(name)).Length : _mem[name].Length;
        }

        public Stream openRead(string name)
        {
            lock (_mem)
                return _dir != null ? (Stream)File.OpenRead(path(name)) : new MemoryStream(_mem[name].ToArray(), false);
        }

        public void append(string name, byte[] buf, int count, bool truncate)
        {
            lock (_mem)
            {
                if (_dir != null)
                {
                    using (FileStream f = new FileStream(path(name), truncate ? FileMode.Create : FileMode.Append, FileAccess.Write))
                        f.Write(buf, 0, count);
                    return;
                }
                if (truncate || !_mem.ContainsKey(name))
                    _mem[name] = new MemoryStream();
                _mem[name].Seek(0, SeekOrigin.End);
                _mem[name].Write(buf, 0, count);
            }
        }

        public byte[] readAll(string name)
        {
            using (Stream s = openRead(name))
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        public void delete(string name)
        {
            lock (_mem)
            {
                if (_dir != null)
                    File.Delete(path(name));
                else
                    _mem.Remove(name);
            }
        }

        public void move(string from, string to)
        {
            lock (_mem)
            {
                if (_dir != null)
                {
                    File.Delete(path(to));
                    File.Move(path(from), path(to));
                }
                else
                {
                    _mem[to] = _mem[from];
                    _mem.Remove(from);
                }
            }
        }
    }
}
