using System;
using System.Security.Cryptography;
using System.Text;

namespace EvveLio.Utilities
{
    public static class Encryption
    {
        /// <summary>
        /// TripleDES (ECB, PKCS7) with the MD5 of the passphrase as its two-part key; the result is
        /// Base64 text, which DecryptStringTDES turns back.
        /// </summary>
        public static string EncryptStringTDES(string plain, string key)
        {
            using (ICryptoTransform encryptor = tdes(key).CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plain ?? "");
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// "" for an empty or missing text (e.g. an empty credentials file).
        /// </summary>
        public static string DecryptStringTDES(string cipher, string key)
        {
            if (String.IsNullOrEmpty(cipher))
            {
                return "";
            }

            using (ICryptoTransform decryptor = tdes(key).CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipher);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static TripleDESCryptoServiceProvider tdes(string key)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
                provider.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
                provider.Mode = CipherMode.ECB;
                provider.Padding = PaddingMode.PKCS7;
                return provider;
            }
        }
    }
}
