/*
 * Resolves assemblies that the runtime fails to find by matching the simple name of each request
 * against a fixed list and loading the listed file from the executing assembly's directory. On a
 * 64-bit process, System.Data.SQLite is loaded from an x64 subfolder instead. Unhandled exceptions
 * from the AppDomain and from Windows Forms threads are logged to the crash log, and then the
 * process exits with code 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using MPCBClient.Utilities;

namespace RalraRex
{
    public static class AssemblyResolve
    {

        /// <summary>
        /// A pointer size of 8 bytes indicates a 64-bit process.
        /// </summary>
        static bool Is64Bit { get { return Marshal.SizeOf(typeof(IntPtr)) == 8; } }

        /// <summary>
        /// Each key is a simple assembly name and each value a path relative to the executable's
        /// folder.
        /// </summary>
        private static List<KeyValuePair<String, String>> dlls = new List<KeyValuePair<String, String>>()
            {
                new KeyValuePair<string,string>("SharedStack","Shared Stack.dll"),
                new KeyValuePair<String,String>("System.Data.SQLite","x86\\System.Data.SQLite.dll"),
                new KeyValuePair<String,String>("System.Data.SQLite.Linq","System.Data.SQLite.Linq.dll")
            };


        public static Assembly GlobalAssemblyResolve(object sender, ResolveEventArgs args)
        {

            // Every request is logged, including requests that match no entry.
            LoggerM.logMessage(args.Name, LoggerM.LogFile.error);

            foreach (KeyValuePair<String, String> p in dlls)
            {

                LoggerM.logMessage(p.Key, LoggerM.LogFile.error);

                // Matches the requested assembly's simple name, so System.Data.SQLite.Linq is not
                // taken for System.Data.SQLite.
                if (new AssemblyName(args.Name).Name == p.Key)
                {





                    // The base folder comes from the executing assembly's location, not the
                    // working directory.
                    string path = Assembly.GetExecutingAssembly().Location;
                    path = Path.GetDirectoryName(path);
                    path = Path.Combine(path, p.Value);

                    LoggerM.logMessage("64bit = " + Is64Bit, LoggerM.LogFile.error);
                    LoggerM.logMessage("KVP Key = " + p.Key, LoggerM.LogFile.error);

                    if (Is64Bit && (p.Key == "System.Data.SQLite"))
                    {
                        path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        path = Path.Combine(path, "x64\\System.Data.SQLite.dll");

                        LoggerM.logMessage("attempting to load assembly " + path, LoggerM.LogFile.error);
                    }

                    // If the file is missing or cannot be loaded, LoadFrom throws and the
                    // exception leaves this handler.
                    return Assembly.LoadFrom(path);
                }
            }


            // Returning null tells the runtime this handler found no match.
            return null;
        }
    }
    public static class UnhandledExceptions
    {
        public static void handleException(Object sender, UnhandledExceptionEventArgs e)
        {
            LoggerM.logException((Exception)e.ExceptionObject, LoggerM.LogFile.crash);
            Environment.Exit(0);
            Environment.Exit(0);

        }

        /// <summary>
        /// Exceptions raised on Windows Forms UI threads arrive here and not through the AppDomain
        /// handler above.
        /// </summary>
        public static void handleThreadException(Object sender, ThreadExceptionEventArgs e)
        {
            LoggerM.logException(e.Exception, LoggerM.LogFile.crash);
            Environment.Exit(0);


        }
    }
}
