namespace Common.DataAccess.ORMapping
{
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum OperType
    {
        /// <summary>
        /// 相等 =
        /// </summary>
        Equals = 0,
        /// <summary>
        /// 不相等 <>
        /// </summary>
        NotEquals,
        /// <summary>
        /// 模糊查询Like
        /// </summary>
        Like,
        /// <summary>
        /// 不模糊查询
        /// </summary>
        NotLike,
        /// <summary>
        /// 左模糊查询
        /// </summary>
        LeftLike,
        /// <summary>
        /// 右模糊查询
        /// </summary>
        RightLike,
        /// <summary>
        /// 大于>
        /// </summary>
        GreaterThan,
        /// <summary>
        /// 大于等于
        /// </summary>
        GreaterOrEquals,
        /// <summary>
        /// 小于
        /// </summary>
        LessThan,
        /// <summary>
        /// 小于等于
        /// </summary>
        LessOrEquals
    }
}
