/*
 * Returns an MD4 hash algorithm, trying MD4HashAlgorithm first and, if constructing it throws any
 * exception, printing a console message and falling back to Mono's managed MD4Managed.
 */
using System;
using System.Security.Cryptography;
using Crypto;
using Mono.Security.Cryptography;

namespace Lornevex.Library.SharpRSync
{
    public static class MD4Helper
    {
        private static bool loaded = Loader.LoadNativeCryptoAssembly("");

        public static HashAlgorithm Create()
        {
            try
            {
                return ((Func<HashAlgorithm>)(() => new MD4HashAlgorithm()))();
            }
            catch (Exception)
            {
                Console.WriteLine("error loading native hash implementation, reverting to managed hashing");
                return new MD4Managed();
            }
        }
    }
}
