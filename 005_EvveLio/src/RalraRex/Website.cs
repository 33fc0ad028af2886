using System;
using System.Diagnostics;
using RalraRex.Utilities;

namespace RalraRex
{
    public static class Website
    {
        /// <summary>
        /// "https" when the httpCommunication setting is true, otherwise "http" (the once-only
        /// switch to HTTP stores false).
        /// </summary>
        public static string getProtocolString()
        {
            bool secure;
            bool.TryParse(Settings.GetSetting(Settings.SettingKey.httpCommunication).value, out secure);
            return secure ? "https" : "http";
        }

        /// <summary>
        /// The partner portal's address for a page, e.g. "upgrade&amp;reason=expired".
        /// </summary>
        public static string LoginToUrl(long partnerId, string page)
        {
            string url = "http://ep.partnerportal.example/";
            url += "?i=" + String.Format("{0};{1};{2};{3}", 0, 0, 1, partnerId);
            url += "&v=0";
            url += "&t=dotnet;0";
            url += "&p=" + (page ?? "").Trim('/');
            return url;
        }

        public static void LaunchWebsite(long partnerId, string page)
        {
            LaunchWebsite(LoginToUrl(partnerId, page));
        }

        /// <summary>
        /// Opens the address in the desktop's browser, or a folder in its file manager (under
        /// Mono through xdg-open).
        /// </summary>
        public static void LaunchWebsite(string url)
        {
            try
            {
                // Mono's shell execute does not reach the desktop's opener, so off Windows it is
                // called by name.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", "\"" + url.Replace('\\', '/') + "\"");
                else
                    Process.Start(url);
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }
        }
    }
}
