using System.Data;
using Common.Framework;

namespace Common.DataAccess
{
    /// <summary>
    /// 数据提供基类
    /// </summary>
    public abstract class DataProvider : ProviderBase
    {
        /// <summary>
        /// These are the default configuration group and section names under which the provider
        /// entries are looked up.
        /// </summary>
        public const string sectionGroupName = "dataGroup";
        public const string sectionName = "data";
        /// <summary>
        /// 链接字符串
        /// </summary>
        protected string _connectionString;

        #region 抽象成员
        /// <summary>
        /// 得到连接
        /// </summary>
        /// <returns></returns>
        public abstract IDbConnection GetConnection();
        /// <summary>
        /// 得到命令
        /// </summary>
        /// <returns></returns>
        public abstract IDbCommand GetCommand();
        /// <summary>
        /// 得到命令
        /// </summary>
        /// <param name="cmdText"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public abstract IDbCommand GetCommand(string cmdText, IDbConnection conn);
        /// <summary>
        /// 得到参数对象
        /// </summary>
        /// <param name="count">数量</param>
        /// <returns></returns>
        public abstract IDbDataParameter[] GetParameters(int count);
        /// <summary>
        /// 通过执行语句得到参数类型
        /// </summary>
        /// <param name="command"></param>
        public abstract void DeriveParameters(IDbCommand command);
        /// <summary>
        /// 得到数据适配器
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public abstract IDbDataAdapter GetDataAdapter(IDbCommand command);
        /// <summary>
        /// 得到数据读取器
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public abstract IDataReader GetDataReader(IDbCommand command);
        /// <summary>
        /// 得到数据读取器
        /// </summary>
        /// <param name="command"></param>
        /// <param name="behavior"></param>
        /// <returns></returns>
        public abstract IDataReader GetDataReader(IDbCommand command, CommandBehavior behavior);
        /// <summary>
        /// 得到ICovert
        /// </summary>
        /// <returns></returns>
        public abstract Common.DataAccess.ORMapping.IConvert GetIConvert();
        #endregion

        #region WebConfig使用

        /// <summary>
        /// Loads the configuration first and then reads the connectionString attribute of the
        /// provider entry named objValue.
        /// </summary>
        public override void InitParam(string objValue, string sectionGroupName, string sectionName)
        {
            // This must run before the lookup below, because it is what assigns
            // _providerConfiguration.
            base.InitParam(objValue, sectionGroupName, sectionName);
            Provider pv = _providerConfiguration.Providers[objValue];
            _connectionString = pv.Attributes["connectionString"];
        }

        public string ConnectionString
        {
            get { return _connectionString; }
        }
        /// <summary>
        /// 设置链接字符串
        /// 若设置了对象的健壮链接字符串则就优先这里的设置
        /// </summary>
        /// <param name="connectionString"></param>
        internal void SetConnectionString(string connectionString)
        {
            // Replaces the value read in InitParam; a later InitParam call overwrites this one
            // again.
            _connectionString = connectionString;
        }
        #endregion

        /// <summary>
        /// Begins a transaction on the given connection, which has to be open already. The caller
        /// owns commit, rollback and disposal.
        /// </summary>
        public virtual IDbTransaction GetTransaction(IDbConnection conn)
        {
            return conn.BeginTransaction();
        }
    }
}
