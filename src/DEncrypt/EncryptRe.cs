/*
 * Wraps SymmetrySecret encryption and swaps the characters =, ?, /, &, \ and + in its output for
 * fixed letter-digit tokens; DecryptString turns those tokens back before decrypting.
 */
using System;
using System.Security.Cryptography;

namespace Common.DEncrypt
{
    public class EncryptRe : IEncryptRe
    {
        public EncryptRe()
        {
        }
        #region Encrypt 测试
        public string EncryptString(string originalStr)
        {
            SymmetrySecret se = new SymmetrySecret(originalStr);
            return se.Encrypt().Replace("=", "aaaaadddd").Replace("?","cccc99").Replace("/","dddd99").Replace("&","rrrr66").Replace("\\","ffffii").Replace("+","ssss876");

        }
        public string DecryptString(string encryptStr)
        {
            // The tokens are mapped back before SymmetrySecret sees the text, so it receives the
            // same string that Encrypt produced.
            SymmetrySecret se = new SymmetrySecret(encryptStr.Replace("aaaaadddd", "=").Replace("cccc99", "?").Replace("dddd99","/").Replace("rrrr66","&").Replace("ffffii","\\").Replace("ssss876","+"));
            return se.Decrypt();

        }
        #endregion

    }
}
