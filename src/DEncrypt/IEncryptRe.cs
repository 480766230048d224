namespace Common.DEncrypt
{
    /// <summary>
    /// 可还原的加密接口
    /// </summary>
    public interface IEncryptRe : IEncrypt
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="originalStr">待加密的字符串</param>
        /// <returns></returns>
        new string EncryptString(string originalStr);
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="encryptStr">已加密的字符串</param>
        /// <returns></returns>
        string DecryptString(string encryptStr);
    }
}
