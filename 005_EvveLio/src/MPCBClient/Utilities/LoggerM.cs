using System;
using RalraRex.Utilities;

namespace MPCBClient.Utilities
{
    /// <summary>
    /// The library's logger: the same logs folder as Logger; NONE writes nothing.
    /// </summary>
    public static class LoggerM
    {
        public enum LogFile { NONE, REQUEST, SERVER_DECODE_LOG, AUTH, CLIENT, LICENCE, CORE, DOWNLOADER, FILE_ACCESS_ERRORS, UPLOAD_GS, UPLOAD_ERROR_GS, error, crash }

        public static void logMessage(string message, LogFile file)
        {
            if (file == LogFile.NONE) { return; }
            Logger.writeLine(file.ToString(), message);
        }

        public static void logException(Exception e, LogFile file)
        {
            if (file == LogFile.NONE) { return; }
            Logger.writeLine(file.ToString(), e == null ? "null exception" : e.ToString());
        }
    }
}
