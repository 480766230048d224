namespace Common.Web.AppControl
{
    /// <summary>
    /// ShowInputBox 的摘要说明。
    /// </summary>
    public enum ShowInputBox : byte
    {
        /// <summary>
        /// 从不显示
        /// </summary>
        Never = 0,

        /// <summary>
        /// 自动(总页数大于1时显示,等于1时不显示)
        /// </summary>
        Auto = 1,

        /// <summary>
        /// 总是显示
        /// </summary>
        Always = 2
    }
}
