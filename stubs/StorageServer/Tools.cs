// Stand-in for the product's download host for its outside programs: the version the updater is
// offered (--latest-version), and the repair tool (RepairTool.exe beside this server).
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace StorageServer
{
    public partial class Server
    {
        /// <summary>GET /tools/latest -> {"version"}; GET /tools/repair/&lt;type&gt; -> the repair tool.</summary>
        private void handleTools(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path == "/tools/latest")
            {
                replyText(ctx, 200, "application/json", JsonConvert.SerializeObject(new { version = _o.latestVersion }));
            }
            else if (path.StartsWith("/tools/repair/"))
            {
                string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RepairTool.exe");
                if (!File.Exists(tool))
                    throw new HttpFail(404, "NoSuchKey", "no repair tool here");
                log("GET " + path + " -> repair tool");
                reply(ctx, 200, "application/octet-stream", File.ReadAllBytes(tool));
            }
            else
            {
                throw new HttpFail(404, "NoSuchKey", "unknown tool");
            }
        }
    }
}
