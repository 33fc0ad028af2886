using System;
using System.Text;

namespace EvveLio.Utilities
{
    public static class Hex
    {
        /// <summary>
        /// "0a1b..." to its bytes, two characters a byte; e.g. an MD5 in hex to the 16 bytes of a
        /// Content-MD5 header.
        /// </summary>
        public static byte[] toBytes(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        public static string toString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
