using System;
using System.IO;
using System.Threading;

namespace EvveLio.Utilities
{
    public static class CMDLine
    {
        /// <summary>
        /// Deletes the folder and all it holds, waiting at most timeoutMs; what could not be
        /// deleted by then, or at all, stays.
        /// </summary>
        public static void rmdir(string dir, int timeoutMs)
        {
            Thread remover = new Thread(() =>
            {
                try
                {
                    Directory.Delete(dir, true);
                }
                catch (Exception)
                {
                }
            });
            remover.IsBackground = true;
            remover.Start();
            remover.Join(timeoutMs);
        }
    }
}
