/*
 * Encrypts and decrypts UTF-8 text with DES and passes the ciphertext around as Base64. Both
 * methods build the 8-byte key from characters 2 through 9 of the key string and use those same
 * bytes as the IV. A round trip therefore works only when both calls get key strings with the same
 * eight characters at that position. Any failure returns an empty string instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Garretor.User.Extensions
{
    public static class EncryptExtension
    {
        /// <summary>
        /// DES加密处理
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static string DesEncrypt(string Text, string sKey)
        {
            try
            {
                // Substring(2, 8) needs a key of at least 10 characters; a shorter key throws, and
                // the catch returns an empty string. DES takes exactly 8 key bytes, so each of
                // these characters has to encode to a single UTF-8 byte (for example ASCII letters
                // and digits), or key creation fails the same way.
                byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(sKey.Substring(2, 8));
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Text);
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, provider.CreateEncryptor(keyBytes, keyBytes), CryptoStreamMode.Write);
                cryptoStream.Write(bytes, 0, bytes.Length);
                // FlushFinalBlock pads and writes the last 8-byte block; without it the memory
                // stream would be missing the tail of the ciphertext.
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(memoryStream.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// DES解密处理
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static string DesDecrypt(string Text, string sKey)
        {
            try
            {
                // Derived exactly as in DesEncrypt; any difference in these eight characters
                // changes both key and IV.
                byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(sKey.Substring(2, 8));
                byte[] cipherBytes = Convert.FromBase64String(Text);
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, provider.CreateDecryptor(keyBytes, keyBytes), CryptoStreamMode.Write);
                cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
                // Here the padding is checked and removed, so a wrong key or damaged ciphertext
                // typically fails at this call and the method returns an empty string.
                cryptoStream.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
