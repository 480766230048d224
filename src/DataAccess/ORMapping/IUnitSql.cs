namespace Common.DataAccess.ORMapping
{
    /// <summary>
    /// Sql类型管理器
    /// </summary>
    public interface IUnitSql
    {
        /// <summary>
        /// 返回sql语句
        /// </summary>
        /// <returns></returns>
        string ToSqlPart();
    }
}
