// Stand-in for the storage API of svc.storage.example: POST /<endPoint> with the form body
// payload=<json>&credentials=<json>&version=1.0.0 that EvveLio.Request.Request.execute sends. Every
// reply is HTTP 200 with the envelope {"error":{"code","message"},"result",...} that Response<T>
// parses; errors (401 bad signature, 409 existing account, 404 ...) travel in "error". This file
// holds the envelope, the signature check and the account, login, device and licence endpoints;
// Resources.cs the folder, file, sync and backup ones.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StorageServer
{
    public class ApiError : Exception
    {
        public long code;
        public string result; // the OperationResult name when it fails one item of a batch

        public ApiError(long code, string message, string result = "failed") : base(message)
        {
            this.code = code;
            this.result = result;
        }
    }

    public partial class Server
    {
        private class Call
        {
            public JObject p;
            public long appTime;
            public Session session;
            public Account account;
            public Device device;
            public HttpListenerRequest req;
            public string baseUrl;
        }

        private delegate object Handler(Call c);

        // Signed like every request, but before a session exists (see authenticate).
        private static readonly HashSet<string> _anonymous = new HashSet<string> { "account/create", "auth/request", "auth/login", "grid/ping" };
        // Endpoints that change nothing: no save after them.
        private static readonly HashSet<string> _readOnly = new HashSet<string> { "auth/login", "account/details", "account/licence", "account/usage", "account/devices", "users/settings",
            "device/licence", "device/usage", "device/roots", "folder/resources", "folder/details", "file/details", "upload/gcomplete", "file/download", "grid/ping" };

        private Dictionary<string, Handler> _endpoints;

        private Dictionary<string, Handler> endpoints()
        {
            if (_endpoints == null)
                _endpoints = new Dictionary<string, Handler>
                {
                    { "account/create", accountCreate }, { "auth/request", authRequest }, { "auth/login", authLogin },
                    { "account/details", accountDetails }, { "account/licence", accountLicence }, { "account/usage", c => usage(c, false) },
                    { "account/devices", accountDevices }, { "account/freegigupdate", freeGigUpdate }, { "users/settings", userSettings },
                    { "device/create", deviceCreate }, { "device/poll", devicePoll }, { "device/debug", deviceDebug },
                    { "device/restore", c => { requireDevice(c).restores.Add(c.p.ToString(Formatting.None)); return new { }; } },
                    { "device/licence", deviceLicence }, { "device/usage", c => usage(c, true) },
                    { "device/roots", c => new { device_root = c.device != null ? c.device.backup_root : null, sync_root = c.account.sync_root } },
                    { "folder/imminent", riskFiles }, { "folder/resources", folderResources }, { "folder/details", c => details(c, true) },
                    { "folder/create", folderCreate }, { "folder/rename", c => rename(c, true) }, { "folder/remove", c => remove(c, true) },
                    { "file/details", c => details(c, false) }, { "file/store", fileStore }, { "file/storeversion", fileStoreVersion },
                    { "file/remove", c => remove(c, false) }, { "file/rename", c => rename(c, false) },
                    { "file/datacheck", dataCheck }, { "file/startupload", startUpload }, { "upload/gcomplete", uploadComplete },
                    { "file/download", fileDownload }, { "upload/credentials", uploadCredentials }, { "sync/changes", syncChanges },
                    { "backup/id", backupId }, { "backup/initiate", backupInitiate }, { "backup/state", backupState },
                    { "grid/ping", c => new { timestamp = (long)Store.unixTime(DateTime.UtcNow) } }
                };
            return _endpoints;
        }

        private void handleApi(HttpListenerContext ctx)
        {
            DateTime start = DateTime.UtcNow;
            string ep = ctx.Request.Url.AbsolutePath.Trim('/');
            long code = 200;
            string message = "";
            JToken result = JValue.CreateNull();
            try
            {
                Handler h;
                if (ctx.Request.HttpMethod != "POST")
                    throw new ApiError(405, "the API takes POST only");
                if (!endpoints().TryGetValue(ep, out h))
                    throw new ApiError(404, "unknown endpoint " + ep);
                NameValueCollection form = HttpUtility.ParseQueryString(readBody(ctx.Request), Encoding.UTF8);
                string payload = form["payload"] ?? "";
                JObject p;
                try
                {
                    p = payload.Length == 0 ? new JObject() : JObject.Parse(payload);
                }
                catch (JsonException ex)
                {
                    throw new ApiError(400, "payload is not a JSON object: " + ex.Message);
                }
                lock (_store)
                {
                    Call c = new Call { p = p, req = ctx.Request, baseUrl = baseUrl(ctx.Request) };
                    authenticate(ep, payload, form["credentials"], c);
                    result = JToken.FromObject(h(c));
                    announceChanges();
                    if (!_readOnly.Contains(ep))
                        _store.save();
                }
            }
            catch (ApiError ex)
            {
                code = ex.code;
                message = ex.Message;
            }
            double secs = (DateTime.UtcNow - start).TotalSeconds;
            JObject env = new JObject
            {
                ["error"] = new JObject { ["code"] = code, ["message"] = message }, ["result"] = result,
                ["gprc"] = "", ["gprc_ver"] = "", ["execution_time"] = secs, ["total_execution_time"] = secs
            };
            log("POST /" + ep + " -> " + code + (message.Length > 0 ? " " + message : ""));
            replyText(ctx, 200, "application/json; charset=utf-8", env.ToString(Formatting.None));
        }

        /// <summary>
        /// credentials.secret must be MD5(tokenSecret + "-" + (userId + app_time) + ":" + MD5(payload)),
        /// lower-case hex, as Request.cs:24-25 makes it. With a known token, tokenSecret and userId are the
        /// session's (the token_secret sent to auth/request, the account id). Before a session exists
        /// (signup, login, token refresh) the client signs with what it holds: the secret is "", the
        /// payload's token_secret or the old session's; the user id 0, the old session's or the account's.
        /// </summary>
        private void authenticate(string ep, string payload, string credentials, Call c)
        {
            JObject cred;
            try
            {
                cred = JObject.Parse(credentials ?? "");
            }
            catch (Exception)
            {
                throw new ApiError(401, "missing or unreadable credentials");
            }
            string token = str(cred, "token");
            string sig = str(cred, "secret");
            long t = c.appTime = num(cred, "app_time");
            string payloadMd5 = Store.md5Hex(payload);

            Session s = null;
            if (token != null && _store.state.sessions.TryGetValue(token, out s) && _o.tokenTtl > 0 && (DateTime.UtcNow - s.created).TotalSeconds > _o.tokenTtl)
                s = null;
            List<string> secrets = new List<string>();
            List<long> users = new List<long>();
            if (s != null)
            {
                secrets.Add(s.secret);
                users.Add(s.user_id);
            }
            else if (!_anonymous.Contains(ep))
            {
                throw new ApiError(401, token == null ? "no token" : "invalid or expired token");
            }
            if (_anonymous.Contains(ep))
            {
                secrets.AddRange(new[] { "", str(c.p, "token_secret") ?? "" });
                users.Add(0);
                Account named = findAccount(str(c.p, "username") ?? str(c.p, "email"));
                if (named != null)
                    users.Add(named.id);
            }
            if (!secrets.Any(sec => users.Any(uid => Store.md5Hex(sec + "-" + (uid + t) + ":" + payloadMd5) == sig)))
                throw new ApiError(401, "request signature does not match (MD5(tokenSecret-(userId+app_time):MD5(payload)), lower-case hex)");
            if (s != null)
            {
                c.session = s;
                _store.state.accounts.TryGetValue(s.user_id, out c.account);
                if (s.device_id != null)
                    _store.state.devices.TryGetValue(s.device_id, out c.device);
            }
        }

        #region helpers

        private static string str(JToken o, string key)
        {
            JToken v = o[key];
            return v == null || v.Type == JTokenType.Null ? null : v.ToString();
        }

        private static long num(JToken o, string key)
        {
            long n;
            return o[key] != null && long.TryParse(o[key].ToString(), out n) ? n : 0;
        }

        private static bool flag(JToken o, string key)
        {
            return o[key] != null && o[key].Type == JTokenType.Boolean && (bool)o[key];
        }

        private static IEnumerable<JToken> list(JToken o, string key)
        {
            return o[key] as JArray ?? new JArray();
        }

        private static object err(long code, string message)
        {
            return new { code = code, message = message };
        }

        private Account findAccount(string email)
        {
            return email == null ? null : _store.state.accounts.Values.FirstOrDefault(a => string.Equals(a.email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private static Device requireDevice(Call c)
        {
            if (c.device == null)
                throw new ApiError(404, "this session has no device");
            return c.device;
        }

        private Device newDevice(Account a, string name, string type)
        {
            Device d = new Device { id = Store.newId(), account_id = a.id, name = name ?? "", type = type ?? "pc", created = DateTime.UtcNow };
            d.backup_root = _store.newResource(a.id, null, true, d.name, "backup", d.id).id;
            _store.state.devices[d.id] = d;
            return d;
        }

        /// <summary>auth secret = MD5("LOGIN_SALT_PLACEHOLDER" + username + MD5(password)), as ALTANIXClient.login makes it.</summary>
        private Account checkLogin(Call c)
        {
            string username = str(c.p, "username") ?? "";
            Account a = findAccount(username);
            if (a == null || Store.md5Hex(_o.loginSalt + username + a.password_md5) != str(c.p, "secret"))
                throw new ApiError(401, "invalid username or password");
            return a;
        }

        #endregion

        #region account, login, device, licence

        /// <summary>verify = MD5("pelsarex_dotnet-{app_time}:{name}#{email}={password}"), as ALTANIXClient.signup makes it.</summary>
        private object accountCreate(Call c)
        {
            string email = (str(c.p, "email") ?? "").Trim();
            string password = str(c.p, "password") ?? "";
            string name = str(c.p, "name") ?? "";
            if (email.IndexOf('@') < 1 || password.Length == 0)
                throw new ApiError(400, "email and password are required");
            if (Store.md5Hex(_o.appKey + "-" + c.appTime + ":" + name + "#" + email + "=" + password) != str(c.p, "verify"))
                throw new ApiError(401, "verify hash does not match");
            if (findAccount(email) != null)
                throw new ApiError(409, "an account with this email already exists");
            Account a = new Account
            {
                id = _store.state.next_account_id++, email = email, name = name, password_md5 = Store.md5Hex(password),
                partner_id = num(c.p, "partner_id"), created = DateTime.UtcNow
            };
            _store.state.accounts[a.id] = a;
            a.sync_root = _store.newResource(a.id, null, true, "Sync", "sync", null).id;
            return new { account_id = a.id };
        }

        /// <summary>
        /// Login (new_device: registers the device, or finds it again by computer_identify) or token
        /// refresh (device_id). The session signs with the token_secret the client sent.
        /// </summary>
        private object authRequest(Call c)
        {
            Account a = checkLogin(c);
            Device d = null;
            string deviceId = str(c.p, "device_id");
            JObject nd = c.p["new_device"] as JObject;
            if (deviceId != null)
            {
                if (!_store.state.devices.TryGetValue(deviceId, out d) || d.account_id != a.id)
                    throw new ApiError(404, "device not found");
            }
            else if (nd != null)
            {
                string ident = str(nd, "computer_identify");
                d = _store.state.devices.Values.FirstOrDefault(x => x.account_id == a.id && ident != null && x.computer_identify == ident)
                    ?? newDevice(a, str(nd, "device_name"), str(nd, "device_type"));
                d.name = str(nd, "device_name") ?? d.name;
                d.computer_identify = ident;
                d.mac_address = str(nd, "mac_address");
                d.motherboard_id = str(nd, "motherboard_id");
                d.operating_system = str(nd, "operating_system");
                d.app_version = str(nd, "app_version");
            }
            Session s = new Session { token = Store.newId() + Store.newId(), secret = str(c.p, "token_secret") ?? "", user_id = a.id, device_id = d != null ? d.id : null, created = DateTime.UtcNow };
            _store.state.sessions[s.token] = s;
            // token_secret is not in AuthResponse: it is the client's own, echoed for the record.
            return new { token = s.token, user_id = a.id, device_id = s.device_id, datetime = DateTime.UtcNow, resolved_partner_id = a.partner_id, token_secret = s.secret };
        }

        private object authLogin(Call c)
        {
            Account a = checkLogin(c);
            return new { Account_ID = a.id, User_ID = a.id, Partner_ID = a.partner_id, Created = a.created.ToString("yyyy-MM-dd HH:mm:ss") };
        }

        private object accountDetails(Call c)
        {
            return new
            {
                created = c.account.created, sub_accounts = 0, devices = _store.state.devices.Values.Count(d => d.account_id == c.account.id),
                currency = _o.currency, discount = 0, renewal_dicount = 0, resolved_partner_id = c.account.partner_id
            };
        }

        private long bytesUsed(long accountId)
        {
            return liveFiles(accountId).Select(r => r.current()).Where(v => v != null && v.active).Sum(v => v.size);
        }

        private DateTime trialExpiry(Account a)
        {
            return a.created.AddDays(_o.trialDays);
        }

        /// <summary>Always an unpaid trial: no upgrades, no subscription, never unlimited.</summary>
        private object accountLicence(Call c)
        {
            return new
            {
                upgrades = new object[0], upload_size_limit = _o.trialSpace, restricted_size_limit = 0, restricted_upload_size = false,
                sync_space = _o.trialSpace, daily_upload_bytes = 0, daily_upload_files = 0, allow_external_drives = false,
                allow_network_drives = false, business_account = false, active_subscription = false, auto_video_backup = false,
                account_deleted = false, show_complete_report = false, space_remaining = Math.Max(0, _o.trialSpace - bytesUsed(c.account.id)), dragdrop_size_limit = 0
            };
        }

        private object deviceLicence(Call c)
        {
            DateTime expiry = trialExpiry(c.account);
            Device first = _store.state.devices.Values.Where(d => d.account_id == c.account.id).OrderBy(d => d.created).FirstOrDefault();
            return new
            {
                licence_id = c.account.id.ToString(), expiry_date = expiry, expired = DateTime.UtcNow > expiry,
                space_allocated = _o.trialSpace, space_remaining = Math.Max(0, _o.trialSpace - bytesUsed(c.account.id)),
                licence_type = "trial", licence_display = "Free Trial", unlimited = false, primary_device = c.device != null && first == c.device,
                powered_by = "", trial_file_limit = _o.trialFiles, trial_file_delay = 0
            };
        }

        /// <summary>Live files and folders under the roots; device usage counts the device's own backup.</summary>
        private object usage(Call c, bool deviceOnly)
        {
            string dev = deviceOnly ? requireDevice(c).id : null;
            List<Resource> live = _store.state.resources.Values.Where(r => r.account_id == c.account.id && r.state != "deleted" && r.parent_id != null).ToList();
            Func<string, bool, IEnumerable<Resource>> pick = (ds, folder) => live.Where(r => r.dataset == ds && r.folder == folder && (ds == "sync" || dev == null || r.device_id == dev));
            Func<string, long> bytes = ds => pick(ds, false).Select(r => r.current()).Where(v => v != null && v.active).Sum(v => v.size);
            return new
            {
                backup_files_stored = pick("backup", false).Count(), backup_folders_stored = pick("backup", true).Count(), backup_bytes_stored = bytes("backup"),
                sync_files_stored = pick("sync", false).Count(), sync_folders_stored = pick("sync", true).Count(), sync_bytes_stored = bytes("sync")
            };
        }

        private object accountDevices(Call c)
        {
            bool roots = flag(c.p, "include_roots");
            return new
            {
                devices = _store.state.devices.Values.Where(d => d.account_id == c.account.id).OrderBy(d => d.created).Select(d => new
                {
                    device_id = d.id, device_name = d.name, created = d.created, app_version = d.app_version, resource_root = roots ? d.backup_root : null
                }).ToList()
            };
        }

        /// <summary>verify = MD5("pelsarex_dotnet-{partnerId}:{userId}#{deviceId}"); the trial is never upgraded.</summary>
        private object freeGigUpdate(Call c)
        {
            string dev = c.device != null ? c.device.id : "";
            if (!new[] { _o.freePartnerId, c.account.partner_id }.Any(pid => Store.md5Hex(_o.appKey + "-" + pid + ":" + c.account.id + "#" + dev) == str(c.p, "verify")))
                throw new ApiError(401, "verify hash does not match");
            c.account.free_upgrade_requested = true;
            return new { operation_result = "failed" };
        }

        /// <summary>A new device on the account; it becomes the session's when the login registered none.</summary>
        private object deviceCreate(Call c)
        {
            Device d = newDevice(c.account, str(c.p, "device_name"), str(c.p, "device_type"));
            if (c.session.device_id == null)
                c.session.device_id = d.id;
            return new { success = true };
        }

        private object devicePoll(Call c)
        {
            Device d = requireDevice(c);
            string ip = c.req.RemoteEndPoint.Address.ToString();
            string last = d.last_ip ?? ip;
            d.last_ip = ip;
            d.last_poll = DateTime.UtcNow;
            d.app_version = str(c.p, "app_version") ?? d.app_version;
            return new { connecting_ip = ip, last_ip = last };
        }

        /// <summary>GetSettings: device_channel is the push channel the device listens on (Settings DeviceChannel).</summary>
        private object userSettings(Call c)
        {
            Device d;
            string id = str(c.p, "device_id") ?? (c.device != null ? c.device.id : null);
            if (id == null || !_store.state.devices.TryGetValue(id, out d) || d.account_id != c.account.id)
                throw new ApiError(404, "device not found");
            return new { username = c.account.email, device_channel = deviceChannel(d) };
        }

        private object deviceDebug(Call c)
        {
            Device d = requireDevice(c);
            d.debug.AddRange(list(c.p, "keys").Select(k => k.ToString(Formatting.None)));
            return new { };
        }

        /// <summary>file_data = base64(gzip("path|size||path|size||...")); kept as the account's risk files.</summary>
        private object riskFiles(Call c)
        {
            try
            {
                using (GZipStream z = new GZipStream(new MemoryStream(Convert.FromBase64String(str(c.p, "file_data") ?? "")), CompressionMode.Decompress))
                using (StreamReader r = new StreamReader(z, Encoding.UTF8))
                    c.account.risk_files = r.ReadToEnd().Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            catch (Exception e)
            {
                throw new ApiError(400, "file_data is not base64 gzip: " + e.Message);
            }
            return new { operation_result = "success" };
        }

        #endregion
    }
}
