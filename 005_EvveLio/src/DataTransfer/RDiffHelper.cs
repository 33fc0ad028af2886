using System;
using System.Diagnostics;
using System.IO;
using VSS;

namespace EvveLio.DataTransfer
{
    /// <summary>
    /// librsync deltas, applied by the rdiff program (Debian's package rdiff).
    /// </summary>
    public static class RDiffHelper
    {
        private const int PATCH_TIMEOUT_MS = 10 * 60 * 1000;

        /// <summary>
        /// Applies the delta to the file at basisPath and replaces it with the result, but only when
        /// the result's MD5 is expectedMd5; otherwise, or on any failure, the file stays as it was
        /// and the answer is false.
        /// </summary>
        public static bool patchFile(string basisPath, string deltaPath, string expectedMd5)
        {
            string patchedPath = basisPath + ".patch.TMP";
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("rdiff", "patch " + quote(basisPath) + " " + quote(deltaPath) + " " + quote(patchedPath));
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardError = true;
                using (Process rdiff = Process.Start(info))
                {
                    string error = rdiff.StandardError.ReadToEnd();
                    if (!rdiff.WaitForExit(PATCH_TIMEOUT_MS) || rdiff.ExitCode != 0)
                    {
                        MPCBClient.Utilities.LoggerM.logMessage("rdiff patch of (" + basisPath + ") failed: " + error, MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                        return false;
                    }
                }

                if (!String.Equals(FileManager.getMD5FromFile(patchedPath, new StandardFile()), expectedMd5, StringComparison.OrdinalIgnoreCase))
                {
                    MPCBClient.Utilities.LoggerM.logMessage("patched (" + basisPath + ") does not have the checksum " + expectedMd5, MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                    return false;
                }

                File.Replace(patchedPath, basisPath, null);
                return true;
            }
            catch (Exception e)
            {
                MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.DOWNLOADER);
                return false;
            }
            finally
            {
                try
                {
                    File.Delete(patchedPath);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The path as rdiff finds it: where Mono maps backslashes to folders (MONO_IOMAP), rdiff
        /// needs them as slashes.
        /// </summary>
        private static string quote(string path)
        {
            return "\"" + path.Replace('\\', Path.DirectorySeparatorChar).Replace("\"", "\\\"") + "\"";
        }
    }
}
