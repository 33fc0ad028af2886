/*
 * Registers, once, an AssemblyResolve handler that answers requests for the Crypto assembly by
 * loading a 32- or 64-bit DLL chosen by pointer size. The static initializer of loaded does the
 * first registration, and later calls only update the search folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;


namespace System {
    /// <summary>
    /// Registers a resolver that loads the native Crypto assembly
    /// matching the process bitness, which improves performance
    /// but requires the native DLLs to be present
    /// </summary>
    public static class Loader {

        private static object LOCK = new object();
        private static string _customFolder = "";

        /// <summary>
        /// Always returns true; a non-empty customFolder replaces the search folder even after the
        /// handler is registered.
        /// </summary>
        public static bool LoadNativeCryptoAssembly(string customFolder = "") {
            if (!String.IsNullOrEmpty(customFolder))
                _customFolder = customFolder;

            // Once the static initializer has run, loaded is true, so the handler is not
            // subscribed twice.
            if (loaded)
                return true;

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            return true;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            if (args.Name.StartsWith("Crypto, Version=0.0.0.0, Culture=neutral, PublicKeyToken=")) {
                var localpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!String.IsNullOrEmpty(_customFolder))
                    localpath = _customFolder;

                var filename = "";
                // IntPtr is 8 bytes in a 64-bit process, so Crypto64.dll is chosen there and
                // Crypto32.dll otherwise.
                if (Marshal.SizeOf(typeof(IntPtr)) == 8) {
                    filename = Path.Combine(localpath, "Crypto64.dll");

                    // Falls back to the crypto subfolder of the same directory.
                    if (!File.Exists(filename)) {
                        filename = Path.Combine(localpath, @"crypto\Crypto64.dll");
                    }
                } else {
                    filename = Path.Combine(localpath, "Crypto32.dll");

                    if (!File.Exists(filename)) {
                        filename = Path.Combine(localpath, @"crypto\Crypto32.dll");
                    }
                }
                return Assembly.LoadFile(filename);
            }

            // Returning null leaves requests for any other assembly to other handlers or the
            // runtime's normal failure.
            return null;
        }


        private static bool loaded = LoadNativeCryptoAssembly();
    }
}
