using System;
using System.Security.Cryptography;
using System.Text;

namespace EvveLio.Utilities
{
    public static class Hash
    {
        /// <summary>
        /// Lowercase hex MD5 of the text's bytes in the given encoding (UTF-8 when none is given),
        /// the form the server checks signatures and verify hashes in. A null text hashes as "".
        /// </summary>
        public static string MD5(string s, Encoding encoding = null)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                return Hex.toString(md5.ComputeHash((encoding ?? Encoding.UTF8).GetBytes(s ?? "")));
            }
        }
    }
}
