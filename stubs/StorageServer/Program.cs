// Stand-in for the storage API server svc.storage.example, which EvveLio.Request.Request.execute
// POSTs to, and for the hosts it hands out: signed and resumable upload URLs (PUT), download links
// (GET), the S3 log bucket (AWSSDK PutObject, path style) and the push service. One HttpListener
// serves them all. Command line:
//   StorageServer.exe [--prefix http://+:80/]... [--data DIR] [--trial-days 14] [--trial-files 5000]
//                     [--trial-space BYTES] [--public-url URL] [--log-bucket logBucket] [--token-ttl SECONDS]
//                     [--latest-version V]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace StorageServer
{
    public class Options
    {
        public List<string> prefixes = new List<string>();
        public string dataDir, publicUrl, logBucket = "logBucket", latestVersion = "0.0.0.0";
        public int trialDays = 14;
        public long trialFiles = 5000, trialSpace = 5L * 1024 * 1024 * 1024, tokenTtl;
        public bool quiet;
        // What the client hashes with (ALTANIXClient.cs:129,156,343-345, Request.cs) and what it is told.
        public readonly string appKey = "pelsarex_dotnet", loginSalt = "LOGIN_SALT_PLACEHOLDER", uploadBucket = "storage-stub", currency = "$";
        public readonly long freePartnerId = 100;
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Options o = new Options();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    Func<string> next = () => args[++i];
                    switch (args[i])
                    {
                        case "--prefix": o.prefixes.Add(next()); break;
                        case "--data": o.dataDir = next(); break;
                        case "--trial-days": o.trialDays = int.Parse(next()); break;
                        case "--trial-files": o.trialFiles = long.Parse(next()); break;
                        case "--trial-space": o.trialSpace = long.Parse(next()); break;
                        case "--public-url": o.publicUrl = next().TrimEnd('/'); break;
                        case "--log-bucket": o.logBucket = next(); break;
                        case "--token-ttl": o.tokenTtl = long.Parse(next()); break;
                        case "--quiet": o.quiet = true; break;
                        case "--latest-version": o.latestVersion = next(); break;
                        default: throw new ArgumentException("unknown argument " + args[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: StorageServer.exe [--prefix http://+:80/]... [--data DIR] [--trial-days N] [--trial-files N] [--trial-space BYTES] [--public-url URL] [--log-bucket NAME] [--token-ttl SECONDS] [--latest-version V] [--quiet]");
                return 2;
            }
            if (o.prefixes.Count == 0)
                o.prefixes.Add("http://+:80/");
            // Mono's HttpListener answers "Invalid host" to a Host header other than the prefix's, so a
            // prefix on 127.0.0.1 also takes the host names the client uses that the hosts file maps there.
            foreach (string p in o.prefixes.ToArray())
            {
                foreach (string host in new[] { Server.API_HOST, Server.PUSH_HOST })
                {
                    bool mapped = false;
                    try
                    {
                        mapped = p.StartsWith("http://127.0.0.1:") && Array.IndexOf(Dns.GetHostAddresses(host), IPAddress.Loopback) >= 0;
                    }
                    catch (Exception) { }
                    if (mapped)
                        o.prefixes.Add("http://" + host + ":" + new Uri(p).Port + "/");
                }
            }

            Server server = new Server(o, new Store(o.dataDir));
            HttpListener listener = new HttpListener();
            foreach (string p in o.prefixes)
                listener.Prefixes.Add(p.EndsWith("/") ? p : p + "/");
            try
            {
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot listen on " + string.Join(" ", o.prefixes) + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("StorageServer listening on " + string.Join(" ", o.prefixes) + (o.dataDir != null ? " data " + o.dataDir : " (in memory)"));
            Console.Out.Flush();
            while (listener.IsListening)
            {
                HttpListenerContext ctx = listener.GetContext();
                // A thread per request: push subscribers long-poll and must not hold up the others.
                Thread t = new Thread(() => server.handle(ctx));
                t.IsBackground = true;
                t.Start();
            }
            return 0;
        }
    }

    /// <summary>A transfer or push request refused: HTTP status, S3-style error code, message.</summary>
    public class HttpFail : Exception
    {
        public int status;
        public string code;

        public HttpFail(int status, string code, string message) : base(message)
        {
            this.status = status;
            this.code = code;
        }
    }

    /// <summary>Routes each request by path; see README.md for the table.</summary>
    public partial class Server
    {
        public const string API_HOST = "svc.storage.example";
        public const string PUSH_HOST = "push.storage.example"; // as RalraRex.Push.PushListener names it
        private readonly Options _o;
        private readonly Store _store;

        public Server(Options o, Store store)
        {
            _o = o;
            _store = store;
        }

        public void handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string method = ctx.Request.HttpMethod;
            try
            {
                if (path.StartsWith("/transfer/signed/") || path.StartsWith("/transfer/resumable/"))
                    handleUploadPut(ctx);
                else if (path.StartsWith("/transfer/download/"))
                    handleDownload(ctx);
                else if (path.StartsWith("/push/"))
                    handlePush(ctx);
                else if (path.StartsWith("/tools/"))
                    handleTools(ctx);
                else if (path.StartsWith("/" + _o.logBucket + "/"))
                    handleS3(ctx);
                else
                    handleApi(ctx);
            }
            catch (HttpFail f)
            {
                log(method + " " + path + " -> " + f.status + " " + f.code + ": " + f.Message);
                try
                {
                    ctx.Request.InputStream.CopyTo(Stream.Null); // so the client gets to read the answer
                }
                catch (Exception) { }
                if (path.StartsWith("/push/"))
                    replyText(ctx, f.status, "application/json", JsonConvert.SerializeObject(new { error = f.Message }));
                else
                    replyXmlError(ctx, f.status, f.code, f.Message);
            }
            catch (Exception e)
            {
                log(method + " " + path + " failed: " + e.GetType().Name + " " + e.Message);
                try
                {
                    ctx.Response.StatusCode = 500;
                    ctx.Response.Close();
                }
                catch (Exception) { }
            }
        }

        private void log(string s)
        {
            if (!_o.quiet)
                Console.WriteLine(DateTime.UtcNow.ToString("HH:mm:ss.fff") + " " + s);
        }

        /// <summary>Where the links the server hands out point: its own host, as the client reached it.</summary>
        private string baseUrl(HttpListenerRequest req)
        {
            return _o.publicUrl ?? (req.Url.Scheme + "://" + req.Url.Authority);
        }

        private static string readBody(HttpListenerRequest req)
        {
            using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
                return r.ReadToEnd();
        }

        private static void reply(HttpListenerContext ctx, int status, string contentType, byte[] body, Dictionary<string, string> headers = null)
        {
            ctx.Response.StatusCode = status;
            if (contentType != null)
                ctx.Response.ContentType = contentType;
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                    ctx.Response.Headers[h.Key] = h.Value;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        private static void replyText(HttpListenerContext ctx, int status, string contentType, string body, Dictionary<string, string> headers = null)
        {
            reply(ctx, status, contentType, Encoding.UTF8.GetBytes(body), headers);
        }

        /// <summary>An S3/GCS-style XML error, which the Uploader scans for &lt;Code&gt;BadDigest&lt;/Code&gt;.</summary>
        private static void replyXmlError(HttpListenerContext ctx, int status, string code, string message)
        {
            replyText(ctx, status, "application/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>" + code + "</Code><Message>" + message + "</Message></Error>");
        }
    }
}
