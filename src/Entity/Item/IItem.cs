using System.Collections;

namespace Common.Entity.Item
{
    /// <summary>
    /// 项目管理器
    /// </summary>
    public interface IItem : IEnumerator
    {
        /// <summary>
        /// 当前节点的名字
        /// </summary>
        string CurrentName { get; }

        /// <summary>
        /// 当前节点
        /// </summary>
        new object Current { get; }

        /// <summary>
        /// 如果当前节点为空，则True
        /// </summary>
        bool IsNull { get; }
        /// <summary>
        /// 移动到下一位置，如果成功返回True。
        /// </summary>
        /// <returns></returns>
        new bool MoveNext();

        /// <summary>
        /// 重置到原始位置
        /// </summary>
        new void Reset();
    }
}
