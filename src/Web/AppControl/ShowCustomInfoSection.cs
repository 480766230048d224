namespace Common.Web.AppControl
{
    /// <summary>
    /// ShowCustomInfoSection 的摘要说明。
    /// </summary>
    public enum ShowCustomInfoSection : byte
    {
        /// <summary>
        /// 从不显示
        /// </summary>
        Never = 0,

        /// <summary>
        /// 显示在左边
        /// </summary>
        Left = 1,

        /// <summary>
        /// 显示在右边
        /// </summary>
        Right = 2
    }
}
