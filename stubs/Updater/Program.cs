// Stand-in for the product's Updater.exe ("Updater.exe service"): asks the storage stand-in which
// version it offers and compares it with AppInfo.Version of the windows library beside it. It
// installs nothing; it prints "updated" and exits with 1 only when the offered version is newer.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Updater
{
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                string folder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                Version installed = null;
                foreach (string dll in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        Type appInfo = Assembly.LoadFrom(dll).GetType("RalraRex.AppInfo");
                        if (appInfo != null)
                            installed = new Version((string)appInfo.GetProperty("Version", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null));
                    }
                    catch (Exception) { }
                }
                string reply;
                using (WebClient web = new WebClient())
                    reply = web.DownloadString("http://svc.storage.example/tools/latest");
                Version offered = new Version((string)JObject.Parse(reply)["version"]);
                Console.WriteLine("installed " + installed + ", offered " + offered);
                if (installed != null && offered > installed)
                {
                    Console.WriteLine("updated");
                    return 1;
                }
                Console.WriteLine("up to date");
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("update check failed: " + e.Message);
                return 2;
            }
        }
    }
}
