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
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(sKey.Substring(2, 8));
                byte[] buffer2 = buffer;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Text);
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                MemoryStream stream = new MemoryStream();
                CryptoStream stream2 = new CryptoStream(stream, provider.CreateEncryptor(buffer, buffer2), CryptoStreamMode.Write);
                stream2.Write(bytes, 0, bytes.Length);
                stream2.FlushFinalBlock();
                return Convert.ToBase64String(stream.ToArray());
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
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(sKey.Substring(2, 8));
                byte[] buffer2 = buffer;
                byte[] buffer3 = Convert.FromBase64String(Text);
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                MemoryStream stream = new MemoryStream();
                CryptoStream stream2 = new CryptoStream(stream, provider.CreateDecryptor(buffer, buffer2), CryptoStreamMode.Write);
                stream2.Write(buffer3, 0, buffer3.Length);
                stream2.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
