namespace Common.Web.AppControl
{
    /// <summary>
    /// PagingButtonType 的摘要说明。
    /// </summary>
    public enum PagingButtonType : byte
    {
        /// <summary>
        /// 文字按钮
        /// </summary>
        Text = 0,

        /// <summary>
        /// 图片按钮
        /// </summary>
        Image = 1
    }
}
