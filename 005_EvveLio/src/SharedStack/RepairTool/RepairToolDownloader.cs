using System;
using System.IO;
using System.Net;
using System.Threading;
using RalraRex;
using RalraRex.Utilities;

namespace SharedStack.RepairTool
{
    /// <summary>
    /// Fetches the repair tool the storage server offers for a repair type and runs it.
    /// </summary>
    public static class RepairToolDownloader
    {
        public static void RunRepairAsync(string repairType, long timestamp)
        {
            Thread t = new Thread(() => runRepair(repairType, timestamp));
            t.IsBackground = true;
            t.Start();
        }

        private static void runRepair(string repairType, long timestamp)
        {
            try
            {
                string folder = Path.Combine(SystemInfo.getResourceDir(), "repair");
                Directory.CreateDirectory(folder);
                string tool = Path.Combine(folder, "RepairTool.exe");
                using (WebClient web = new WebClient())
                {
                    web.Proxy = null;
                    web.DownloadFile(Website.getProtocolString() + "://svc.storage.example/tools/repair/" + Uri.EscapeDataString(repairType), tool);
                }
                Logger.logMessage("running repair tool: " + repairType, Logger.LogFile.repair);
                AppDomain domain = AppDomain.CreateDomain("repair");
                try
                {
                    domain.ExecuteAssembly(tool, new string[] { repairType });
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
                Settings.SetValue(Settings.SettingKey.LAST_REPAIR_TOOL_RUN, timestamp.ToString());
                Logger.logMessage("repair tool finished: " + repairType, Logger.LogFile.repair);
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.repair);
            }
        }
    }
}
