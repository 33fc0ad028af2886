/*
 * Holds request settings: fixed version strings, plus a protocol and app key that can be changed
 * at run time. USER_AGENT is built once from APP_VERSION and the OS version.
 */
using System;

namespace EvveLio.Request
{
    /// <summary>
    /// Holds configuration settings.
    /// </summary>
    public static class RequestConfig
    {
        public const string FLOW_VERSION = "1.0.0";
        public const string APP_VERSION = "1.4.0.18";
        public static string Protocol = "http";
        public static string USER_AGENT = ".Net "+APP_VERSION+" (" + System.Environment.OSVersion.ToString() + ")";
        public static string AppKey = "";
    }
}
