using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Lornevex.Library.SharpRSync;
using Xunit;

namespace RalraRex.Tests.Lornevex
{
    public class ChecksumTests
    {
        [Fact]
        public void RollOverSlidingWindowEqualsCalculateOfWindow()
        {
            byte[] data = new byte[300];
            new Random(7).NextBytes(data);
            const int window = 64;
            uint sum = Adler32Checksum.Calculate(data, 0, window);
            for (int i = 0; i + window < data.Length; i++)
            {
                sum = Adler32Checksum.Roll(data[i], data[i + window], sum, window);
                Assert.Equal(Adler32Checksum.Calculate(data, i + 1, window), sum);
            }
        }

        [Theory]
        [InlineData("", "31d6cfe0d16ae931b73c59d7e0c089c0")]
        [InlineData("abc", "a448017aaf21d8525fc10ae87aa6729d")]
        [InlineData("message digest", "d9130a8164549fe818874806e1c7014b")]
        [InlineData("12345678901234567890123456789012345678901234567890123456789012345678901234567890", "e33b4ddc9c38f2199c3e7b164fcc0536")]
        public void Md4OfRfc1320Strings(string text, string expected)
        {
            byte[] input = Encoding.ASCII.GetBytes(text);
            Assert.Equal(expected, Hex(Mono.Security.Cryptography.MD4.Create().ComputeHash(input)));
            using (HashAlgorithm alg = MD4Helper.Create())
            {
                Assert.Equal("Crypto", alg.GetType().Assembly.GetName().Name);
                Assert.Equal(expected, Hex(alg.ComputeHash(input)));
            }
        }

        [Fact]
        public void Md4HelperFallsBackToManagedWithoutCryptoBesideIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nocrypto-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "Lornevex.dll", "RalraRex.Tests.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(folder, name));
            AppDomain domain = AppDomain.CreateDomain("nocrypto", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                domain.DoCallBack(hashInDomain);
                Assert.Equal("Mono.Security.Cryptography.MD4Managed a448017aaf21d8525fc10ae87aa6729d", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void hashInDomain()
        {
            using (HashAlgorithm alg = MD4Helper.Create())
            {
                AppDomain.CurrentDomain.SetData("result", alg.GetType().FullName + " " + Hex(alg.ComputeHash(Encoding.ASCII.GetBytes("abc"))));
            }
        }

        [Fact]
        public void StreamCopyFailsOnShortStream()
        {
            byte[] buf = new byte[10];
            Exception e = Assert.ThrowsAny<Exception>(() => Utility.StreamCopy(new MemoryStream(new byte[3]), new MemoryStream(), 10));
            Assert.Contains("end of stream", e.Message);
        }

        private static string Hex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }
    }
}
