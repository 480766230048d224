namespace Common.Web.AppControl
{
    /// <summary>
    /// PageChangedEventArgs 的摘要说明。
    /// </summary>
    public delegate void PageChangedEventHandler(object src, PageChangedEventArgs e);
}
