/*
 * Carries the requested page index to handlers of a page-change event in an unchangeable argument
 * object.
 */
namespace Common.Web.AppControl
{
    /// <summary>
    /// PageChangedEventArgs 的摘要说明。
    /// </summary>
    public delegate void PageChangedEventHandler(object src, PageChangedEventArgs e);

    /// <summary>
    /// 页码改变事件的参数：新的页码
    /// </summary>
    public class PageChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Readonly and set only in the constructor, so every handler sees the same index.
        /// </summary>
        private readonly int _newPageIndex;

        public PageChangedEventArgs(int newPageIndex)
        {
            _newPageIndex = newPageIndex;
        }

        /// <summary>
        /// 新的页码
        /// </summary>
        public int NewPageIndex
        {
            get { return _newPageIndex; }
        }
    }
}
