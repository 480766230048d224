namespace Common.DEncrypt
{
    /// <summary>
    /// 不可还原的加密接口
    /// </summary>
    public interface IEncryptUnRe : IEncrypt
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="originalStr">待加密的字符串</param>
        /// <returns></returns>
        new string EncryptString(string originalStr);
    }
}
