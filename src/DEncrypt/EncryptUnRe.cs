/*
 * Hashes a string one-way with SHA-1 through the ASP.NET forms-authentication helper.
 */
using System.Security.Cryptography;
using System.Web.Security;

namespace Common.DEncrypt
{
    /// <summary>
    /// 不可逆加密
    /// </summary>
    public class EncryptUnRe:IEncryptUnRe
    {
        public EncryptUnRe()
        {
        }


        #region 几种不可逆加密方法


        public string EncryptString(string originalStr)
        {
            // The helper returns the digest as hexadecimal text, not raw bytes.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(originalStr, "sha1");
        }


        #endregion //几种不可逆加密方法
    }
}
