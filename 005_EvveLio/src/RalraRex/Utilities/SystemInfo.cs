using System;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RalraRex.Utilities
{
    public static class SystemInfo
    {
        private const uint SPI_GETSCREENSAVERRUNNING = 0x0072;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref bool pvParam, uint fWinIni);

        /// <summary>
        /// The install folder: where this library lies, beside the programs.
        /// </summary>
        public static string getAppPath()
        {
            return Path.GetDirectoryName(typeof(SystemInfo).Assembly.Location);
        }

        /// <summary>
        /// The data folder the service and the windows share: RalraRex under the local
        /// application data folder (under Mono, $XDG_DATA_HOME or ~/.local/share), created on
        /// first use.
        /// </summary>
        public static string getResourceDir()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalraRex");
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A WMI property, "" when there is none. Without WMI (Mono) the board serial comes from
        /// the DMI table, which only root can read.
        /// </summary>
        public static string getWin32Property(string wmiClass, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        if (item[property] != null)
                            return item[property].ToString().Trim();
                    }
                }
                return "";
            }
            catch (Exception)
            {
            }
            try
            {
                if (wmiClass == "Win32_BaseBoard" && property == "SerialNumber")
                    return File.ReadAllText("/sys/class/dmi/id/board_serial").Trim();
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// The hardware address of the first adapter that has one, "" when none does.
        /// </summary>
        public static string getFirstMacAddress()
        {
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string mac = adapter.GetPhysicalAddress().ToString();
                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Trim('0').Length > 0)
                        return mac;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Windows: the power line status. Linux: a battery is present and no other power supply
        /// is online. False when neither can be told.
        /// </summary>
        public static bool isRunningOnBattery()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    return SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline;

                bool battery = false;
                foreach (string supply in Directory.GetDirectories("/sys/class/power_supply"))
                {
                    if (File.ReadAllText(Path.Combine(supply, "type")).Trim() == "Battery")
                        battery = true;
                    else if (File.Exists(Path.Combine(supply, "online")) && File.ReadAllText(Path.Combine(supply, "online")).Trim() == "1")
                        return false;
                }
                return battery;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Windows only; elsewhere (no user32) the answer is false, i.e. no screen saver runs.
        /// </summary>
        public static bool screenSaverIsActive()
        {
            try
            {
                bool running = false;
                SystemParametersInfo(SPI_GETSCREENSAVERRUNNING, 0, ref running, 0);
                return running;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
