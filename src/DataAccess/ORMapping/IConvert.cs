using System.Data;

namespace Common.DataAccess.ORMapping
{
    /// <summary>
    /// 转换器接口
    /// </summary>
    public interface IConvert
    {
        /// <summary>
        /// 获取新对象
        /// </summary>
        Mapping GetNewMapping();
        /// <summary>
        /// UnitSqlParam对象转为字符串
        /// 如果对象有值，前面会加and
        /// </summary>
        /// <param name="unitSqlParam"></param>
        /// <returns></returns>
        string UnitSqlParam_ToString(UnitSqlParam unitSqlParam);
        /// <summary>
        /// UnitSqlFieldOperValue对象转为字符串
        /// 如果对象有值，后面会加and,最后一个对象后面加 ","
        /// </summary>
        /// <param name="unitSqlFieldOperValue"></param>
        /// <returns></returns>
        string UnitSqlFieldOperValue_ToString(UnitSqlFieldOperValue unitSqlFieldOperValue);
        /// <summary>
        /// 获取cmd
        /// </summary>
        /// <returns></returns>
        IDbCommand GetCommand();
        /// <summary>
        /// 获取adapter
        /// </summary>
        /// <returns></returns>
        IDbDataAdapter GetDataAdapter();
        /// <summary>
        /// 类型安全，添加参数
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="parameterDirection"></param>
        void AddIDbDataParameter(string paramName, object fieldValue, ParameterDirection parameterDirection);
        /// <summary>
        /// 类型安全，添加参数
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="fieldValue"></param>
        void AddIDbDataParameter(string paramName, object fieldValue);

        /// <summary>
        /// 类型安全，设置Parameters参数
        /// </summary>
        /// <param name="Cmd"></param>
        void SetCommandParameters(IDbCommand Cmd);
    }
}
