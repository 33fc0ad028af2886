using System;
using System.IO;
using System.Text;

namespace RalraRex.Utilities
{
    /// <summary>
    /// One log file per LogFile value, logs\&lt;name&gt;.log under the resource dir.
    /// </summary>
    public static class Logger
    {
        public enum LogFile { service, user_interface, index, sync, log, repair, AUTH, GHOST, SIGNUP_WIZ, INDEXER, SYNC, APP, APP_REMOTING, suspicious, Manual }

        private static readonly object _writeLock = new object();

        public static void logMessage(string message, LogFile file)
        {
            writeLine(file.ToString(), message);
        }

        public static void logException(Exception e, LogFile file)
        {
            writeLine(file.ToString(), e == null ? "null exception" : e.ToString());
        }

        /// <summary>
        /// Appends one time-stamped line. Never throws: it is called from catch blocks and the
        /// unhandled-exception handler, so a line that cannot be written is dropped.
        /// </summary>
        internal static void writeLine(string name, string message)
        {
            try
            {
                string dir = Path.Combine(SystemInfo.getResourceDir(), "logs");
                Directory.CreateDirectory(dir);
                byte[] line = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + message + Environment.NewLine);
                lock (_writeLock)
                {
                    using (FileStream stream = new FileStream(Path.Combine(dir, name + ".log"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    {
                        stream.Write(line, 0, line.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
