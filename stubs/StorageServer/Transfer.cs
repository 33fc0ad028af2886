// Stand-in for the hosts the storage API hands out: the signed upload URLs of file/datacheck and the
// resumable ones of file/startupload (Google Cloud Storage in production; PUT with Content-MD5, the
// "bytes */N" probe answered 308 + Range), the download links of file/download (plain GET), the S3
// log bucket that LogUploader reaches through AWSSDK PutObject (path style, /<bucket>/<key>), and the
// push service (PubNub in production: publish, long-poll subscribe, history).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StorageServer
{
    public partial class Server
    {
        private static string contentMd5Hex(string header)
        {
            try
            {
                return Store.hex(Convert.FromBase64String(header.Trim()));
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>Stores the request body under name as it comes; false when the client went away half way.</summary>
        private bool receiveBody(Stream from, string name, bool truncate)
        {
            byte[] buf = new byte[65536];
            _store.bodies.append(name, buf, 0, truncate);
            try
            {
                int n;
                while ((n = from.Read(buf, 0, buf.Length)) > 0)
                    _store.bodies.append(name, buf, n, false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static Dictionary<string, string> rangeHeader(long received)
        {
            return received > 0 ? new Dictionary<string, string> { { "Range", "bytes=0-" + (received - 1) } } : null;
        }

        /// <summary>PUT /transfer/signed/&lt;key&gt;?e=&amp;s= or PUT /transfer/resumable/&lt;key&gt; (Content-Range aware).</summary>
        private void handleUploadPut(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string[] parts = req.Url.AbsolutePath.Split('/');
            bool resumable = parts[2] == "resumable";
            string key = parts.Length > 3 ? parts[3] : "";
            Upload u;
            lock (_store)
                _store.state.uploads.TryGetValue(key, out u);
            if (req.HttpMethod != "PUT")
                throw new HttpFail(405, "MethodNotAllowed", "uploads take PUT");
            if (u == null || u.resumable != resumable)
                throw new HttpFail(404, "NoSuchUpload", "no upload " + key);
            long exp;
            if (!resumable && !(long.TryParse(req.QueryString["e"] ?? "", out exp) && req.QueryString["s"] == _store.hmac(key + ":" + exp)))
                throw new HttpFail(403, "SignatureDoesNotMatch", "the URL signature does not match");
            if (DateTime.UtcNow > u.expires)
                throw new HttpFail(403, "AccessDenied", "the upload URL has expired");

            // Content-Range: "bytes */N" asks how much arrived; "bytes S-E/N" carries bytes S..E of N.
            long start = 0, total = req.ContentLength64;
            bool probe = false;
            Match m = Regex.Match(req.Headers["Content-Range"] ?? "", @"^bytes\s+(\*|(\d+)-(\d+))/(\d+)$");
            if (resumable && m.Success)
            {
                probe = m.Groups[1].Value == "*";
                start = probe ? 0 : long.Parse(m.Groups[2].Value);
                total = long.Parse(m.Groups[4].Value);
            }
            string part = "part/" + key;
            lock (_store)
            {
                if (probe)
                {
                    log("PUT " + req.Url.AbsolutePath + " probe -> " + (u.done ? 200 : 308) + " (" + u.received + " bytes)");
                    if (u.done)
                        replyText(ctx, 200, "application/json", JsonConvert.SerializeObject(new { name = u.key, md5 = u.datakey }));
                    else
                        reply(ctx, 308, null, new byte[0], rangeHeader(u.received));
                    return;
                }
                if (start != 0 && start != u.received)
                {
                    reply(ctx, 308, null, new byte[0], rangeHeader(u.received));
                    return;
                }
                u.done = false;
            }

            bool whole = receiveBody(req.InputStream, part, start == 0);
            long received = _store.bodies.length(part);
            lock (_store)
            {
                u.received = received;
                _store.save();
            }
            if (!whole)
            {
                log("PUT " + req.Url.AbsolutePath + " broken off at " + received + " bytes");
                try { ctx.Response.Abort(); } catch (Exception) { }
                return;
            }
            if (total >= 0 && received < total)
            {
                log("PUT " + req.Url.AbsolutePath + " -> 308 (" + received + " of " + total + " bytes)");
                if (!resumable)
                    throw new HttpFail(400, "IncompleteBody", "fewer bytes than Content-Length");
                reply(ctx, 308, null, new byte[0], rangeHeader(received));
                return;
            }

            string md5;
            using (Stream s = _store.bodies.openRead(part))
                md5 = Store.md5Hex(s);
            string header = req.Headers["Content-MD5"];
            if ((header != null && contentMd5Hex(header) != md5) || md5 != u.datakey)
            {
                _store.bodies.delete(part);
                lock (_store)
                {
                    u.received = 0;
                    _store.save();
                }
                throw new HttpFail(400, "BadDigest", "The Content-MD5 you specified did not match what we received (data " + md5 + ", Content-MD5 " + (header != null ? contentMd5Hex(header) : "none") + ", data key " + u.datakey + ").");
            }
            lock (_store)
            {
                _store.bodies.move(part, "blob/" + md5);
                _store.blobArrived(md5, received);
                announceChanges();
                u.done = true;
                _store.save();
            }
            log("PUT " + req.Url.AbsolutePath + " -> 200 (" + received + " bytes, md5 " + md5 + ")");
            replyText(ctx, 200, "application/json", JsonConvert.SerializeObject(new { name = u.key, bucket = u.bucket, md5 = md5, size = received }),
                new Dictionary<string, string> { { "ETag", "\"" + md5 + "\"" } });
        }

        /// <summary>GET /transfer/download/&lt;resourceId&gt;/&lt;version&gt;?e=&amp;s= : the version's data.</summary>
        private void handleDownload(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string what = req.Url.AbsolutePath.Substring("/transfer/download/".Length);
            string[] parts = what.Split('/');
            long exp;
            if (!(long.TryParse(req.QueryString["e"] ?? "", out exp) && req.QueryString["s"] == _store.hmac(what + ":" + exp)) || parts.Length != 2)
                throw new HttpFail(403, "SignatureDoesNotMatch", "the link signature does not match");
            if (Store.unixTime(DateTime.UtcNow) > exp)
                throw new HttpFail(403, "AccessDenied", "the link has expired");
            string md5 = null;
            lock (_store)
            {
                Resource r;
                if (_store.state.resources.TryGetValue(parts[0], out r))
                {
                    FileVersion v = r.versions.FirstOrDefault(x => x.version.ToString() == parts[1] && x.active);
                    md5 = v != null ? v.checksum.ToLowerInvariant() : null;
                }
            }
            if (md5 == null || !_store.bodies.exists("blob/" + md5))
                throw new HttpFail(404, "NoSuchKey", "no data for " + what);
            ctx.Response.ContentType = "application/octet-stream";
            ctx.Response.Headers["ETag"] = "\"" + md5 + "\"";
            ctx.Response.ContentLength64 = _store.bodies.length("blob/" + md5);
            if (req.HttpMethod != "HEAD")
            {
                using (Stream s = _store.bodies.openRead("blob/" + md5))
                    s.CopyTo(ctx.Response.OutputStream);
            }
            log(req.HttpMethod + " /transfer/download/" + what + " -> 200 (" + ctx.Response.ContentLength64 + " bytes)");
            ctx.Response.Close();
        }

        /// <summary>
        /// aws-chunked body: "&lt;hex size&gt;[;chunk-signature=..]\r\n&lt;data&gt;\r\n" ... "0..\r\n" then trailer lines.
        /// </summary>
        private static byte[] decodeAwsChunked(byte[] body)
        {
            MemoryStream outp = new MemoryStream();
            int i = 0;
            while (i < body.Length)
            {
                int eol = Array.IndexOf(body, (byte)'\n', i);
                if (eol < 0)
                    break;
                string line = Encoding.ASCII.GetString(body, i, eol - i).TrimEnd('\r');
                int size = Convert.ToInt32(line.Split(';')[0].Trim(), 16);
                i = eol + 1;
                if (size == 0)
                    break;
                outp.Write(body, i, size);
                i += size + 2;
            }
            return outp.ToArray();
        }

        /// <summary>
        /// The log bucket: PUT /&lt;bucket&gt;/&lt;key&gt; needs a key id handed out by upload/credentials
        /// (SigV4 Authorization header or presigned query; the signature itself is not recomputed).
        /// GET and HEAD give the object back without credentials, for tests to look at.
        /// </summary>
        private void handleS3(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string rest = req.Url.AbsolutePath.Substring(_o.logBucket.Length + 2);
            string name = "s3/" + _o.logBucket + "/" + Uri.UnescapeDataString(rest);
            if (req.HttpMethod == "GET" || req.HttpMethod == "HEAD")
            {
                if (rest.Length == 0 || !_store.bodies.exists(name))
                    throw new HttpFail(404, "NoSuchKey", "The specified key does not exist.");
                byte[] data = _store.bodies.readAll(name);
                if (req.HttpMethod == "HEAD")
                {
                    ctx.Response.ContentLength64 = data.Length;
                    ctx.Response.Close();
                }
                else
                {
                    reply(ctx, 200, "application/octet-stream", data, new Dictionary<string, string> { { "ETag", "\"" + Store.md5Hex(data) + "\"" } });
                }
                return;
            }
            if (req.HttpMethod != "PUT" || rest.Length == 0)
                throw new HttpFail(501, "NotImplemented", "only PutObject, GetObject and HeadObject");
            Match m = Regex.Match(req.Headers["Authorization"] ?? "", @"Credential=([^/,\s]+)");
            if (!m.Success)
                m = Regex.Match(req.QueryString["X-Amz-Credential"] ?? "", @"^([^/]+)");
            if (!m.Success)
                m = Regex.Match(req.Headers["Authorization"] ?? "", @"^AWS ([^:]+):");
            S3Key k = null;
            lock (_store)
            {
                if (m.Success)
                    _store.state.s3keys.TryGetValue(m.Groups[1].Value, out k);
            }
            string token = req.Headers["x-amz-security-token"] ?? req.QueryString["X-Amz-Security-Token"];
            if (k == null || DateTime.UtcNow > k.expiry || (token != null && token != k.token))
                throw new HttpFail(403, k == null ? "InvalidAccessKeyId" : "ExpiredToken", "key id " + (m.Success ? m.Groups[1].Value : "none") + " was not handed out, has expired, or the token does not match");
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            if ((req.Headers["x-amz-content-sha256"] ?? "").StartsWith("STREAMING-") || (req.Headers["Content-Encoding"] ?? "").Contains("aws-chunked"))
                body = decodeAwsChunked(body);
            string md5 = Store.md5Hex(body);
            string header = req.Headers["Content-MD5"];
            if (header != null && contentMd5Hex(header) != md5)
                throw new HttpFail(400, "BadDigest", "The Content-MD5 you specified did not match what we received.");
            _store.bodies.append(name, body, body.Length, true);
            log("PUT " + req.Url.AbsolutePath + " -> 200 (" + body.Length + " bytes)");
            reply(ctx, 200, null, new byte[0], new Dictionary<string, string> { { "ETag", "\"" + md5 + "\"" }, { "x-amz-request-id", Store.newId() } });
        }

        private static string deviceChannel(Device d)
        {
            return "device-" + d.id;
        }

        /// <summary>Adds a message to the channel and wakes its subscribers; the caller holds the store's lock.</summary>
        private long publish(string channel, string message)
        {
            long now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
            long tt = _store.state.last_timetoken = Math.Max(now, _store.state.last_timetoken + 1);
            if (!_store.state.channels.ContainsKey(channel))
                _store.state.channels[channel] = new List<PushMessage>();
            _store.state.channels[channel].Add(new PushMessage { timetoken = tt, message = message });
            Monitor.PulseAll(_store);
            return tt;
        }

        /// <summary>
        /// After sync events, each other device of the account gets one
        /// {"type":"sync_notify","sync":true,"settings":false,"device_id"} on its channel, as the push service would send.
        /// </summary>
        private void announceChanges()
        {
            foreach (Tuple<long, string> t in _store.unannounced)
                foreach (Device d in _store.state.devices.Values.Where(x => x.account_id == t.Item1 && x.id != t.Item2))
                    publish(deviceChannel(d), JsonConvert.SerializeObject(new { type = "sync_notify", sync = true, settings = false, device_id = d.id }));
            _store.unannounced.Clear();
        }

        /// <summary>
        /// POST /push/publish/&lt;channel&gt; (body: one JSON message) -> {"timetoken"};
        /// GET /push/subscribe/&lt;channel&gt;?tt=N&amp;timeout=S -> messages after N, waiting up to S seconds
        /// (tt missing or empty: only the current timetoken, to start from); GET /push/history/&lt;channel&gt;?count=N.
        /// </summary>
        private void handlePush(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string[] parts = req.Url.AbsolutePath.Split(new[] { '/' }, 4);
            string op = parts.Length > 2 ? parts[2] : "";
            string channel = parts.Length > 3 ? Uri.UnescapeDataString(parts[3]) : "";
            if (channel.Length == 0)
                throw new HttpFail(404, "NoChannel", "no channel");
            Func<PushMessage, JObject> show = x => new JObject { ["timetoken"] = x.timetoken, ["message"] = JToken.Parse(x.message) };
            if (op == "publish" && req.HttpMethod == "POST")
            {
                string text = readBody(req);
                try
                {
                    text = JToken.Parse(text).ToString(Formatting.None);
                }
                catch (JsonException e)
                {
                    throw new HttpFail(400, "NotJson", "message is not JSON: " + e.Message);
                }
                long tt;
                lock (_store)
                {
                    tt = publish(channel, text);
                    _store.save();
                }
                log("POST /push/publish/" + channel + " -> " + tt);
                replyText(ctx, 200, "application/json", JsonConvert.SerializeObject(new { timetoken = tt }));
            }
            else if (op == "subscribe" && req.HttpMethod == "GET")
            {
                long since, timeout;
                bool hasSince = long.TryParse(req.QueryString["tt"] ?? "", out since);
                if (!long.TryParse(req.QueryString["timeout"] ?? "", out timeout) || timeout <= 0)
                    timeout = 30;
                JObject result;
                lock (_store)
                {
                    DateTime deadline = DateTime.UtcNow.AddSeconds(Math.Min(timeout, 300));
                    List<PushMessage> fresh = new List<PushMessage>();
                    while (hasSince)
                    {
                        List<PushMessage> all;
                        fresh = _store.state.channels.TryGetValue(channel, out all) ? all.Where(x => x.timetoken > since).ToList() : new List<PushMessage>();
                        TimeSpan left = deadline - DateTime.UtcNow;
                        if (fresh.Count > 0 || left <= TimeSpan.Zero)
                            break;
                        Monitor.Wait(_store, left);
                    }
                    long tt = fresh.Count > 0 ? fresh.Max(x => x.timetoken) : (hasSince ? since : _store.state.last_timetoken);
                    result = new JObject { ["timetoken"] = tt, ["messages"] = new JArray(fresh.Select(show)) };
                }
                replyText(ctx, 200, "application/json", result.ToString(Formatting.None));
            }
            else if (op == "history" && req.HttpMethod == "GET")
            {
                int count;
                if (!int.TryParse(req.QueryString["count"] ?? "", out count) || count <= 0)
                    count = 100;
                JArray msgs;
                lock (_store)
                {
                    List<PushMessage> all;
                    msgs = new JArray((_store.state.channels.TryGetValue(channel, out all) ? all : new List<PushMessage>()).Skip(Math.Max(0, (all ?? new List<PushMessage>()).Count - count)).Select(show));
                }
                replyText(ctx, 200, "application/json", new JObject { ["messages"] = msgs }.ToString(Formatting.None));
            }
            else
            {
                throw new HttpFail(404, "NoSuchOperation", "use POST publish, GET subscribe or GET history");
            }
        }
    }
}
