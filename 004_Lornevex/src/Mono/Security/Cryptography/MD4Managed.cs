using System;

namespace Mono.Security.Cryptography {
	/// <summary>
	/// Managed implementation of the MD4 message digest (RFC 1320).
	/// </summary>
	public class MD4Managed : MD4 {

		private uint[] state = new uint[4];
		private byte[] buffer = new byte[64];
		private uint[] x = new uint[16];
		private ulong count;

		public MD4Managed ()
		{
			Initialize ();
		}

		public override void Initialize ()
		{
			count = 0;
			state [0] = 0x67452301;
			state [1] = 0xefcdab89;
			state [2] = 0x98badcfe;
			state [3] = 0x10325476;
			Array.Clear (buffer, 0, 64);
		}

		protected override void HashCore (byte[] array, int ibStart, int cbSize)
		{
			int index = (int) (count & 0x3f);
			count += (ulong) cbSize;
			int partLen = 64 - index;
			int i = 0;
			if (cbSize >= partLen) {
				Buffer.BlockCopy (array, ibStart, buffer, index, partLen);
				Transform (buffer, 0);
				for (i = partLen; i + 63 < cbSize; i += 64)
					Transform (array, ibStart + i);
				index = 0;
			}
			Buffer.BlockCopy (array, ibStart + i, buffer, index, cbSize - i);
		}

		protected override byte[] HashFinal ()
		{
			ulong bits = count << 3;
			int index = (int) (count & 0x3f);
			int padLen = (index < 56) ? (56 - index) : (120 - index);
			byte[] padding = new byte [padLen + 8];
			padding [0] = 0x80;
			for (int i = 0; i < 8; i++)
				padding [padLen + i] = (byte) (bits >> (8 * i));
			HashCore (padding, 0, padding.Length);

			byte[] digest = new byte [16];
			for (int i = 0; i < 16; i++)
				digest [i] = (byte) (state [i >> 2] >> (8 * (i & 3)));
			Initialize ();
			return digest;
		}

		private static uint ROL (uint v, int s)
		{
			return (v << s) | (v >> (32 - s));
		}

		private void Transform (byte[] block, int offset)
		{
			for (int i = 0; i < 16; i++)
				x [i] = (uint) (block [offset + 4 * i] | (block [offset + 4 * i + 1] << 8) | (block [offset + 4 * i + 2] << 16) | (block [offset + 4 * i + 3] << 24));

			uint a = state [0], b = state [1], c = state [2], d = state [3];
			int[] s1 = { 3, 7, 11, 19 };
			int[] s2 = { 3, 5, 9, 13 };
			int[] s3 = { 3, 9, 11, 15 };
			int[] order3 = { 0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15 };
			uint t;
			// Round 1: F(b,c,d) = (b & c) | (~b & d)
			for (int i = 0; i < 16; i++) {
				t = ROL (a + ((b & c) | (~b & d)) + x [i], s1 [i & 3]);
				a = d; d = c; c = b; b = t;
			}
			// Round 2: G(b,c,d) = majority, words taken by column
			for (int i = 0; i < 16; i++) {
				t = ROL (a + ((b & c) | (b & d) | (c & d)) + x [(i & 3) * 4 + (i >> 2)] + 0x5a827999, s2 [i & 3]);
				a = d; d = c; c = b; b = t;
			}
			// Round 3: H(b,c,d) = b ^ c ^ d
			for (int i = 0; i < 16; i++) {
				t = ROL (a + (b ^ c ^ d) + x [order3 [i]] + 0x6ed9eba1, s3 [i & 3]);
				a = d; d = c; c = b; b = t;
			}
			state [0] += a;
			state [1] += b;
			state [2] += c;
			state [3] += d;
		}
	}
}
