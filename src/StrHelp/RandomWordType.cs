namespace Common.StrHelp
{
    /// <summary>
    /// 随机字符类型的
    /// </summary>
    public enum RandomWordType
    {
        /// <summary>
        /// 字母数字混合的
        /// </summary>
        WordAndNum,
        /// <summary>
        /// 纯数字的
        /// </summary>
        Num,
        /// <summary>
        /// 纯字母的
        /// </summary>
        WordNoNum
    }
}
