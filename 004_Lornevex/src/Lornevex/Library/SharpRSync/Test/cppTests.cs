/*
 * Hashes the first chunks of a file twice, once with Mono's managed MD4 and once with whatever
 * MD4Helper.Create returns. Each pass prints every chunk's digest as decimal bytes joined by "::",
 * then the pass's elapsed time, so the two outputs and speeds can be compared line by line.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Crypto;
using System.Diagnostics;
using Lornevex.Library.SharpRSync;

namespace Lornevex.Library.SharpRSync.Test
{
    public class cppTests
    {
        public static void testMD4(string file)
        {
            int read;
            int cycler = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            using (Mono.Security.Cryptography.MD4Managed alg = new Mono.Security.Cryptography.MD4Managed())
            {
                alg.Initialize();

                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    byte[] buff = new byte[2048];

                    // Stops after 100 chunks or at end of file, so a 1 MB file prints only 100
                    // digests per pass, covering its first 204,800 bytes.
                    while (cycler < 100 && (read = fs.Read(buff, 0, buff.Length)) != 0)
                    {
                        // Each chunk is hashed as its own message over only the bytes just read,
                        // so a short final chunk ignores stale bytes left in buff; no whole-file
                        // digest is produced.
                        byte[] hash = alg.ComputeHash(buff, 0, read);

                        foreach(byte b in hash)
                        {
                            Console.Write(b + "::");
                        }
                        Console.WriteLine();

                        cycler++;
                    }
                }
                // The measured time includes file reads and console output, not hashing alone.
                Console.WriteLine("managed md4: " + sw.Elapsed);
            }

            // Counters and the stopwatch are reset so the second pass is timed from zero, and the
            // file is reopened below so it reads from the start again.
            cycler = 0;
            read = 0;
            sw.Reset();
            sw.Start();

            using (HashAlgorithm alg = MD4Helper.Create())
            {
                alg.Initialize();

                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    byte[] buff = new byte[2048];

                    while (cycler < 100 && (read = fs.Read(buff, 0, buff.Length)) != 0)
                    {
                        byte[] hash = alg.ComputeHash(buff, 0, read);

                        foreach (byte b in hash)
                        {
                            Console.Write(b + "::");
                        }
                        Console.WriteLine();
                        cycler++;
                    }
                }
                Console.WriteLine("c++ md4: " + sw.Elapsed);
            }
        }

    }
}
