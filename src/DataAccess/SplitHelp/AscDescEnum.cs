namespace Common.DataAccess.SplitHelp
{
    /// <summary>
    /// 升序降序
    /// </summary>
    public enum AscDescEnum
    {
        /// <summary>
        /// 升序
        /// </summary>
        asc,
        /// <summary>
        /// 降序
        /// </summary>
        desc
    }
}
