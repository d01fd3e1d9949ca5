/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace evlaLio.Common
{
    public static class MD5Generator
    {
        public static string GetMD5Hash(string s)
        {
            string hash = string.Empty;
            using (MD5 md5 = MD5.Create())
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(s);
                byte[] hashBytes = md5.ComputeHash(data);
                var stringBuilder = new StringBuilder();

                foreach (var hashByte in hashBytes)
                {
                    // "x2" gives two digits per byte, padding with a zero, so byte 0x0A becomes
                    // "0a".
                    stringBuilder.Append(hashByte.ToString("x2"));
                }

                hash = stringBuilder.ToString();
            }

            return hash;
        }
    }
}
