/*
 * Encrypts a UTF-8 string with Rijndael and returns Base64, and Decrypt reverses it. Every
 * instance uses the same static key and IV, so text encrypted by one instance decrypts with any
 * other. Each call builds and disposes its own algorithm and transform, and the text to work on
 * comes from the constructor.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common.DEncrypt
{
    /// <summary>
    /// 对称加密：Rijndael，密钥和向量由本类持有
    /// </summary>
    public class SymmetrySecret
    {
        /// <summary>
        /// The key is 32 ASCII bytes, which RijndaelManaged takes as a 256-bit key; the IV below is
        /// 16 bytes, matching the default 128-bit block.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("Common.DEncrypt.SymmetrySecret.K");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("Common.SymmetryV");

        private string text;

        /// <summary>
        /// 待加密的字符串，或待解密的Base64字符串
        /// </summary>
        public SymmetrySecret(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// 加密，返回Base64字符串
        /// </summary>
        public string Encrypt()
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (SymmetricAlgorithm algorithm = new RijndaelManaged())
            using (ICryptoTransform transform = algorithm.CreateEncryptor(Key, IV))
            {
                // With the default PKCS7 padding, the output is rounded up to whole 16-byte
                // blocks. Five input bytes give 16 bytes, which is 24 Base64 characters, and an
                // empty string still gives one block.
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 解密Base64字符串
        /// </summary>
        public string Decrypt()
        {
            byte[] data = Convert.FromBase64String(text);
            using (SymmetricAlgorithm algorithm = new RijndaelManaged())
            using (ICryptoTransform transform = algorithm.CreateDecryptor(Key, IV))
            {
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
