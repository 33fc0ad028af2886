using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace EvveLio.Utilities
{
    public static class GZipper
    {
        /// <summary>
        /// GZip of the text's UTF-8 bytes, as Base64 so that it travels in a JSON string.
        /// </summary>
        public static string Zip(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
