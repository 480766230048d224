namespace Common.Entity.Item
{
    /// <summary>
    /// 项目集合的管理器
    /// </summary>
    public interface IItems
    {
        /// <summary>
        /// 当前节点
        /// </summary>
        IItem Current { get; }

        /// <summary>
        /// 移动到下一位置，如果成功返回True。
        /// </summary>
        /// <returns></returns>
        bool MoveNext();
    }
}
