namespace Common.DEncrypt
{
    /// <summary>
    /// 加密接口
    /// </summary>
    public interface IEncrypt
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="originalStr">待加密的字符串</param>
        /// <returns></returns>
        string EncryptString(string originalStr);
    }
}
