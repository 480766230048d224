namespace Common.Img
{
    /// <summary>
    /// 水印的位置
    /// </summary>
    public enum Align
    {
        /// <summary>
        /// 左上
        /// </summary>
        topLeft,
        /// <summary>
        /// 右上
        /// </summary>
        topRight,
        /// <summary>
        /// 左下
        /// </summary>
        bottomLeft,
        /// <summary>
        /// 右下
        /// </summary>
        bottomRight
    }
}
