// Stand-in for the native Crypto assembly (Crypto64.dll / Crypto32.dll) that System.Loader
// resolves beside the program. Managed: the same rolling checksum as Lornevex's Adler32Checksum,
// and MD4 handed on to Mono's Mono.Security.
using System.Security.Cryptography;

namespace Crypto
{
    public static class Adler32
    {
        private const ushort CHAR_OFFSET = 31;

        public static uint Calculate(byte[] data, int offset, int count)
        {
            ushort a = 0;
            ushort b = 0;
            for (int i = 0; i < count; i++)
            {
                a += (ushort)(data[offset + i] + CHAR_OFFSET);
                b += a;
            }
            return (uint)a + ((uint)b << 16);
        }

        public static uint Roll(byte out_byte, byte in_byte, uint checksum, long bytecount)
        {
            ushort a = (ushort)(checksum & 0xFFFF);
            ushort b = (ushort)(checksum >> 16);
            a += (ushort)(in_byte - out_byte);
            b += (ushort)(a - bytecount * (out_byte + CHAR_OFFSET));
            return (uint)a + ((uint)b << 16);
        }
    }

    public class MD4HashAlgorithm : HashAlgorithm
    {
        private readonly HashAlgorithm inner = Mono.Security.Cryptography.MD4.Create();

        public MD4HashAlgorithm()
        {
            HashSizeValue = 128;
        }

        public override void Initialize()
        {
            inner.Initialize();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            inner.TransformBlock(array, ibStart, cbSize, null, 0);
        }

        protected override byte[] HashFinal()
        {
            inner.TransformFinalBlock(new byte[0], 0, 0);
            byte[] hash = inner.Hash;
            inner.Initialize();
            return hash;
        }
    }
}
