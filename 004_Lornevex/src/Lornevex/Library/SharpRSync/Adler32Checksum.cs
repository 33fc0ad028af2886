using System;

namespace Lornevex.Library.SharpRSync {
    /// <summary>
    /// Naive Adler-32 implementation
    /// </summary>
    /// <remarks>
    /// http://en.wikipedia.org/wiki/Adler-32
    /// </remarks>
    public class Adler32Checksum {
        private const ushort CHAR_OFFSET = 31;

        /// <summary>
        /// The shown Loader always returns true, so this only means the resolver was registered,
        /// not that the native assembly exists.
        /// </summary>
        private static bool loaded = Loader.LoadNativeCryptoAssembly();

        #region Public api

        /// <summary>
        /// Calculates the checksum.
        /// </summary>
        public static uint Calculate(byte[] data, int offset, int count) {
            if (loaded) {
                // Any exception from the native call drops through to the managed code below.
                try {
                    return ((Func<uint>)(() => Crypto.Adler32.Calculate(data, offset, count)))();
                } catch (Exception) {
                }
            }
            // Ignore any errors from patched libraries like Crypto
            // and just fall back to managed implementation

            int i;
            // The sums are 16-bit and wrap modulo 65536, not 65521 as in standard Adler-32.
            ushort a = 0;
            ushort b = 0;

            // Each increment to a is offset by CHAR_OFFSET, which
            // helps it to sum OK. With b it's more important to know
            // the real number of bytes being checksummed, and so each
            // a increment adds a further offset to it.

            int rem = count % 4;
            // Example: count 10 gives rem 2 and n4 8, so two unrolled passes and then two single
            // bytes.
            long n4 = (count - rem);
            for (i = 0; i < n4; i += 4) {
                // Unrolled form of four single-byte steps: b gains 4a plus weights 4,3,2,1 on the
                // bytes, and 10 = 4+3+2+1 offsets.
                b += (ushort)(4 * (a + data[offset]) + 3 * data[offset + 1] + 2 * data[offset + 2] + data[offset + 3] + 10 * CHAR_OFFSET);
                a += (ushort)(data[offset] + data[offset + 1] + data[offset + 2] + data[offset + 3] + 4 * CHAR_OFFSET);
                offset += 4;
            }
            // Example for bytes {1,2}: a becomes 32, then 65; b becomes 32, then 97.
            for (i = 0; i < rem; i++) {
                a += (ushort)(data[offset + i] + CHAR_OFFSET);
                b += a;
            }
            // Packs a into the low 16 bits and b into the high 16 bits.
            return (uint)(a & 0xffff) + ((uint)b << 16);
        }
        /// <summary>
        /// Roll the checksum forward one byte.
        /// </summary>
        /// <param name="checksum">Checksum to roll.</param>
        /// <param name="bytecount">size of byte buffer.</param>
        /// <param name="out_byte">Byte to remove.</param>
        /// <param name="in_byte">Byte to add.</param>
        public static uint Roll(byte out_byte, byte in_byte, uint checksum, long bytecount) {
            if (loaded) {
                try {
                    return ((Func<uint>)(() => Crypto.Adler32.Roll(out_byte, in_byte, checksum, bytecount)))();
                } catch (Exception) {
                    // Ignore any errors from patched libraries like Crypto
                    // and just fall back to managed implementation
                }
            }

            ushort a = (ushort)(checksum & 0xFFFF);
            ushort b = (ushort)(checksum >> 16);
            // Depends on unchecked casts so that a negative difference wraps modulo 65536.
            a += (ushort)(in_byte - out_byte);
            // bytecount is the window length; the outgoing byte, with its offset, was counted that
            // many times in b.
            b += (ushort)(a - bytecount * (out_byte + CHAR_OFFSET));
            return (uint)(a & 0xffff) + ((uint)b << 16);
        }
        #endregion
    }
}
