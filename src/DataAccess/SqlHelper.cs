/*
 * Runs SQL text or stored procedures against the data provider chosen by a configuration key, and
 * returns a row count, DataSet, DataTable, data reader or single value. Each family of overloads
 * funnels down to one core method: it creates a command on a connection, lets
 * parameHelp.PrepareCommand set it up, and executes it. Overloads that take plain object values
 * first ask parameHelp for the procedure's parameter set and assign the values. They then run the
 * core and afterwards call ChangeParameterValues with the same arrays. Connections taken from the
 * provider are disposed when the call ends, except for readers, which close their own; connections
 * reached through a transaction are left to the caller.
 */
using System.Data;
using System.Data.SqlClient;
using Common.Entity;
using Common.Framework;
using Common.DataAccess.ORMapping;
using Common.Utilities;

namespace Common.DataAccess
{
    /// <summary>
    /// 封装SQLSERVER数据操作
    /// </summary>
    public class SqlHelper<T> where T : DataProvider
    {
        /// <summary>
        /// Assigned by InitData, which both constructors call. Every call on this helper gets its
        /// connections and data adapters from this object, and parameHelp is built around it.
        /// </summary>
        protected T dataProviderUse;

        /// <summary>
        /// 数据库对象
        /// </summary>
        protected ParameHelp parameHelp;

        /// <summary>
        /// 初始化数据库连接
        /// </summary>
        /// <param name="objValue">对应config中的键值</param>
        private void InitData(string objValue)
        {
            // Looks up the provider by key in the DataProvider configuration section, then builds
            // parameHelp on it. The order matters: parameHelp is given this provider object, so
            // the provider must be set first.
            dataProviderUse = ProviderHelper<T>.Instance(objValue, DataProvider.sectionGroupName, DataProvider.sectionName);
            parameHelp = new ParameHelp(dataProviderUse);
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="objValue"></param>
        public static SqlHelper<T> Instance(string objValue)
        {
            // Each call returns a new helper; no instance is cached here.
            return new SqlHelper<T>(objValue);
        }

        /// <summary>
        /// Protected so that outside code goes through Instance or a subclass; the key selects the
        /// provider entry.
        /// </summary>
        protected SqlHelper(string objValue)
        {
            InitData(objValue);
        }

        protected SqlHelper()
        {
            // With no key given, the helper uses the DefaultProvider named in the same
            // configuration section.
            string strdefaultValue = ProviderConfiguration.GetProviderConfiguration(DataProvider.sectionGroupName, DataProvider.sectionName).DefaultProvider;
            InitData(strdefaultValue);
        }

        /// <summary>
        /// 替换连接字符串
        /// </summary>
        /// <param name="connectionString"></param>
        public void SetConnectionString(string connectionString)
        {
            // Changes the connection string on the provider object itself, so every later call
            // through this helper connects with the new string.
            dataProviderUse.SetConnectionString(connectionString);
        }

        /// <summary>
        /// 获取当前使用的数据访问对象
        /// </summary>
        public T DataProviderUse
        {
            get
            {
                return dataProviderUse;
            }
        }

        #region ExecuteNonQuery

        /// <summary>
        /// 在事务中执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public int ExecuteNonQuery(IDbTransaction transaction, string spName, params object[] parameterValues)
        {
            // Only a non-empty value array triggers the parameter-set lookup; a null or empty
            // array runs the procedure with no parameters at all. Example: ExecuteNonQuery(tx,
            // "p", 5) fetches p's parameter set and assigns 5 to it. ExecuteNonQuery(tx, "p")
            // binds here with an empty array and sends no parameters.
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(spName);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                int result = ExecuteNonQuery(transaction, CommandType.StoredProcedure, spName, commandParameters);
                // ChangeParameterValues receives the same parameter and value arrays, but only
                // after the command has executed successfully. If execution throws, this step is
                // skipped.
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return result;
            }
            else
            {
                // With no values, the call goes to the three-argument transaction overload, which
                // passes a null parameter array to the core.
                return ExecuteNonQuery(transaction, CommandType.StoredProcedure, spName);
            }
        }

        /// <summary>
        /// 在事务中执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public int ExecuteNonQuery(IDbTransaction transaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // The command runs on the transaction's own connection so that it joins the caller's
            // transaction. This method does not dispose that connection, so it stays the caller's
            // to manage.
            IDbCommand command = transaction.Connection.CreateCommand();
            parameHelp.PrepareCommand(command, transaction.Connection, transaction, commandType, commandText, commandParameters);
            // Returns the affected-row count as reported by the provider for this command.
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// 执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public int ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // The using block disposes the provider's connection when the call ends, including
            // when ExecuteNonQuery throws.
            using (IDbConnection connection = dataProviderUse.GetConnection())
            {
                IDbCommand command = connection.CreateCommand();
                parameHelp.PrepareCommand(command, connection, (IDbTransaction)null, commandType, commandText, commandParameters);
                return command.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// 执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public int ExecuteNonQuery(CommandType commandType, string spName, params object[] parameterValues)
        {
            // The parameter set is looked up by spName whatever commandType says, so any call that
            // passes values here needs the name to be a stored procedure.
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(spName);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                int result = ExecuteNonQuery(commandType, spName, commandParameters);
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return result;
            }
            else
            {
                // An empty or null value array goes to the two-argument overload, which passes a
                // null parameter array to the connection-owning core.
                return ExecuteNonQuery(commandType, spName);
            }
        }


        /// <summary>
        /// 执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public int ExecuteNonQuery(string spName, params object[] parameterValues)
        {
            // Shortcut that always treats the name as a stored procedure and follows the value
            // path above.
            return ExecuteNonQuery(CommandType.StoredProcedure, spName, parameterValues);
        }

        /// <summary>
        /// 执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            // The cast binds the call to the IDbDataParameter[] overload with a null array instead
            // of the object[] one, so no parameter-set lookup happens.
            return ExecuteNonQuery(commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 在事务中执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public int ExecuteNonQuery(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(transaction, commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="procEntity">实体参数化对象</param>
        public int ExecuteNonQuery(BaseProcEntity procEntity)
        {
            // The name and values come from the entity. If GetObjects yields null or an empty
            // array, the procedure runs without parameters.
            return ExecuteNonQuery(procEntity.GetProcName(), procEntity.GetObjects());
        }

        /// <summary>
        /// 在事务中执行不返回结果集的SQL语句、存储过程
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="procEntity">实体参数化对象</param>
        public int ExecuteNonQuery(IDbTransaction transaction, BaseProcEntity procEntity)
        {
            // Transaction variant of the entity call; the transaction's connection stays with the
            // caller.
            return ExecuteNonQuery(transaction, procEntity.GetProcName(), procEntity.GetObjects());
        }




        #endregion

        #region ExecuteDataset

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public DataSet ExecuteDataset(CommandType commandType, string commandText)
        {
            // Binds to the IDbDataParameter[] overload with a null array, so the command runs
            // without parameters on a connection this helper owns.
            return ExecuteDataset(commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public DataSet ExecuteDataset(string spName, params object[] parameterValues)
        {
            return ExecuteDataset(CommandType.StoredProcedure, spName, parameterValues);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public DataSet ExecuteDataset(CommandType commandType, string spName, params object[] parameterValues)
        {

            // Follows the same value path as ExecuteNonQuery. The set is fetched by spName only
            // when values exist, and ChangeParameterValues runs only after a successful fill.
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(spName);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                DataSet result = ExecuteDataset(commandType, spName, commandParameters);
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return result;
            }
            else
            {
                // Resolves to the two-argument overload, which runs the command with a null
                // parameter array.
                return ExecuteDataset(commandType, spName);
            }

        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataSet
        /// </summary>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public DataSet ExecuteDataset(CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // The DataSet is filled before the using block disposes the connection. A DataSet
            // keeps its rows in memory, so the returned object stays usable after the connection
            // is gone.
            using (IDbConnection connection = dataProviderUse.GetConnection())
            {
                IDbCommand command = connection.CreateCommand();
                parameHelp.PrepareCommand(command, connection, (IDbTransaction)null, commandType, commandText, commandParameters);
                // The provider supplies an adapter wired to this prepared command; Fill then runs
                // it and loads the results into the new DataSet.
                IDbDataAdapter dataAdapter = dataProviderUse.GetDataAdapter(command);
                DataSet dataset = new DataSet();
                dataAdapter.Fill(dataset);
                return dataset;
            }

        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataSet
        /// </summary>
        /// <param name="cmd">IDbCommand</param>
        public DataSet ExecuteDataset(IDbCommand cmd)
        {

            // Uses the caller's command as it is. It is not prepared here, and neither it nor its
            // connection is disposed, so the caller must set both up and clean them up.
            IDbDataAdapter dataAdapter = dataProviderUse.GetDataAdapter(cmd);
            DataSet dataset = new DataSet();
            dataAdapter.Fill(dataset);
            return dataset;

        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataSet
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public DataSet ExecuteDataset(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteDataset(transaction, commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataSet
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public DataSet ExecuteDataset(IDbTransaction transaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // Transaction variant: the command runs on the transaction's connection, and that
            // connection is not disposed afterwards.
            IDbCommand command = transaction.Connection.CreateCommand();
            parameHelp.PrepareCommand(command, transaction.Connection, transaction, commandType, commandText, commandParameters);
            IDbDataAdapter dataAdapter = dataProviderUse.GetDataAdapter(command);
            DataSet dataset = new DataSet();
            dataAdapter.Fill(dataset);
            return dataset;
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataSet
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public DataSet ExecuteDataset(IDbTransaction transaction, string spName, params object[] parameterValues)
        {
            // Value path under a transaction; as in the other families, an empty array skips the
            // parameter lookup.
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(spName);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                DataSet result = ExecuteDataset(transaction, CommandType.StoredProcedure, spName, commandParameters);
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return result;
            }
            else
            {
                return ExecuteDataset(transaction, CommandType.StoredProcedure, spName);
            }
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataSet
        /// </summary>
        /// <param name="procEntity">实体参数化对象</param>
        public DataSet ExecuteDataset(BaseProcEntity procEntity)
        {
            // Runs the entity's procedure through the stored-procedure value path above.
            return ExecuteDataset(procEntity.GetProcName(), procEntity.GetObjects());
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataSet
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="procEntity">实体参数化对象</param>
        public DataSet ExecuteDataset(IDbTransaction transaction, BaseProcEntity procEntity)
        {
            return ExecuteDataset(transaction, procEntity.GetProcName(), procEntity.GetObjects());
        }
        #endregion

        #region ExecuteDataTable

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="cmd">IDbCommand</param>
        public DataTable ExecuteDataTable(IDbCommand cmd)
        {
            // Returns only the first table, so any further result sets are dropped. A command that
            // yields no result set makes Tables[0] throw IndexOutOfRangeException.
            return ExecuteDataset(cmd).Tables[0];
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public DataTable ExecuteDataTable(CommandType commandType, string commandText)
        {
            return ExecuteDataset(commandType, commandText).Tables[0];
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public DataTable ExecuteDataTable(CommandType commandType, string spName, params object[] parameterValues)
        {
            // Every DataTable overload forwards to the matching ExecuteDataset call, so connection
            // ownership, the parameter lookup and ChangeParameterValues behave exactly as they do
            // there.
            return ExecuteDataset(commandType, spName, parameterValues).Tables[0];
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public DataTable ExecuteDataTable(string spName, params object[] parameterValues)
        {
            return ExecuteDataset(spName, parameterValues).Tables[0];
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public DataTable ExecuteDataTable(CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            return ExecuteDataset(commandType, commandText, commandParameters).Tables[0];
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public DataTable ExecuteDataTable(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteDataset(transaction, commandType, commandText).Tables[0];
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType"> SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public DataTable ExecuteDataTable(IDbTransaction transaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            return ExecuteDataset(transaction, commandType, commandText, commandParameters).Tables[0];
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public DataTable ExecuteDataTable(IDbTransaction transaction, string spName, params object[] parameterValues)
        {
            return ExecuteDataset(transaction, spName, parameterValues).Tables[0];
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="procEntity">实体参数化对象</param>
        public DataTable ExecuteDataTable(BaseProcEntity procEntity)
        {
            // Forwards to the string-and-values overload, which treats the name as a stored
            // procedure.
            return ExecuteDataTable(procEntity.GetProcName(), procEntity.GetObjects());
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataTable:
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="procEntity">实体参数化对象</param>
        public DataTable ExecuteDataTable(IDbTransaction transaction, BaseProcEntity procEntity)
        {
            return ExecuteDataTable(transaction, procEntity.GetProcName(), procEntity.GetObjects());
        }

        #endregion

        #region ExecuteReader

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="connection">现有的数据库连接</param>
        /// <param name="transaction">现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="behavior">DataReader类的CommandBehavior枚举值</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public IDataReader ExecuteReader(IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, CommandBehavior behavior, params object[] parameterValues)
        {
            // Here the parameter set is fetched by commandText, and the lookup happens whenever
            // values are given, even if commandType is not StoredProcedure.
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(commandText);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                // ChangeParameterValues runs as soon as the reader comes back, while the reader is
                // still open and unread.
                IDataReader r = ExecuteReader(connection, transaction, commandType, commandText, commandParameters, behavior);
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return r;
            }
            else
            {
                // With no values, the core runs with a null parameter array and the behavior the
                // caller asked for.
                return ExecuteReader(connection, transaction, commandType, commandText, (IDbDataParameter[])null, behavior);
            }

        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="connection">现有的数据库连接</param>
        /// <param name="transaction">现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        /// <param name="behavior">DataReader类的CommandBehavior枚举值</param>
        public IDataReader ExecuteReader(IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] commandParameters, CommandBehavior behavior)
        {
            // Core reader method: it prepares the command on the given connection and transaction
            // and returns the open reader. The caller must close the reader; the connection closes
            // with it only when behavior includes CloseConnection.
            IDbCommand command = connection.CreateCommand();
            parameHelp.PrepareCommand(command, connection, transaction, commandType, commandText, commandParameters);
            return command.ExecuteReader(behavior);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="connection">现有的数据库连接</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        /// <param name="behavior">DataReader类的CommandBehavior枚举值</param>
        public IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText, IDbDataParameter[] commandParameters, CommandBehavior behavior)
        {
            return ExecuteReader(connection, (IDbTransaction)null, commandType, commandText, commandParameters, behavior);
        }

        private IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText, CommandBehavior behavior)
        {
            return ExecuteReader(connection, (IDbTransaction)null, commandType, commandText, (IDbDataParameter[])null, CommandBehavior.Default);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="connection">现有的数据库连接</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText)
        {
            // Binds to the params IDbDataParameter[] overload below with a null array, which uses
            // CommandBehavior.Default.
            return ExecuteReader(connection, commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="connection">现有的数据库连接</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // Default behavior leaves the caller's connection open after the reader closes, so the
            // caller still owns and closes it.
            return ExecuteReader(connection, (IDbTransaction)null, commandType, commandText, commandParameters, CommandBehavior.Default);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="connection">现有的数据库连接</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public IDataReader ExecuteReader(IDbConnection connection, string spName, params object[] parameterValues)
        {
            // Stored-procedure value path on a caller-owned connection, with no transaction.
            return ExecuteReader(connection, (IDbTransaction)null, CommandType.StoredProcedure, spName, CommandBehavior.Default, parameterValues);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="transaction">现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public IDataReader ExecuteReader(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteReader(transaction, commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="transaction">现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public IDataReader ExecuteReader(IDbTransaction transaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // Reads within the transaction on its connection; the caller keeps ownership of both
            // the transaction and the connection.
            return ExecuteReader(transaction.Connection, transaction, commandType, commandText, commandParameters, CommandBehavior.Default);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="transaction">现有的事务</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public IDataReader ExecuteReader(IDbTransaction transaction, string spName, params object[] parameterValues)
        {
            return ExecuteReader(transaction.Connection, transaction, CommandType.StoredProcedure, spName, CommandBehavior.Default, parameterValues);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public IDataReader ExecuteReader(CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // The connection comes from the provider, and CommandBehavior.CloseConnection hands it
            // to the reader, so it is released when the caller closes the reader. If preparing or
            // executing throws, the connection is disposed here. The bare throw then rethrows the
            // original exception with its stack intact.
            IDbConnection connection = dataProviderUse.GetConnection();
            try
            {
                return ExecuteReader(connection, (IDbTransaction)null, commandType, commandText, commandParameters, CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public IDataReader ExecuteReader(CommandType commandType, string spName, params object[] parameterValues)
        {
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(spName);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                // Binds to the IDbDataParameter[] overload above, so this reader also owns and
                // closes its connection.
                IDataReader result = ExecuteReader(commandType, spName, commandParameters);
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return result;
            }
            else
            {
                // Resolves to the two-argument overload, which passes a null parameter array on to
                // the connection-owning overload.
                return ExecuteReader(commandType, spName);
            }
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public IDataReader ExecuteReader(CommandType commandType, string commandText)
        {
            return ExecuteReader(commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public IDataReader ExecuteReader(string spName, params object[] parameterValues)
        {
            return ExecuteReader(CommandType.StoredProcedure, spName, parameterValues);
        }

        /// <summary>
        /// 执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="procEntity">实体参数化对象</param>
        public IDataReader ExecuteReader(BaseProcEntity procEntity)
        {
            // The entity overloads route to either the connection-owning overload or the
            // transaction overload, so the same closing rules apply to them.
            return ExecuteReader(procEntity.GetProcName(), procEntity.GetObjects());
        }

        /// <summary>
        /// 在事务中执行返回一个数据表类SQL语句、存储过程. DataReader:
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="procEntity">实体参数化对象</param>
        public IDataReader ExecuteReader(IDbTransaction transaction, BaseProcEntity procEntity)
        {
            // Resolves to the transaction-and-values overload; the reader leaves the transaction's
            // connection open.
            return ExecuteReader(transaction, procEntity.GetProcName(), procEntity.GetObjects());
        }

        #endregion

        #region ExecuteScalar

        /// <summary>
        /// 执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            // Binds to the IDbDataParameter[] overload with a null array, so no parameter lookup
            // happens.
            return ExecuteScalar(commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public object ExecuteScalar(CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // ExecuteScalar returns the first column of the first row. ADO.NET returns null when
            // there are no rows and DBNull.Value when that cell is SQL NULL, so callers should
            // test for both. The value is read before the using block disposes the connection.
            using (IDbConnection connection = dataProviderUse.GetConnection())
            {
                IDbCommand command = connection.CreateCommand();
                parameHelp.PrepareCommand(command, connection, (IDbTransaction)null, commandType, commandText, commandParameters);
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// 执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public object ExecuteScalar(string spName, params object[] parameterValues)
        {
            return ExecuteScalar(CommandType.StoredProcedure, spName, parameterValues);
        }

        /// <summary>
        /// 执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public object ExecuteScalar(CommandType commandType, string spName, params object[] parameterValues)
        {
            // Same value path as the other families: the lookup by spName happens only when values
            // exist, and ChangeParameterValues runs after success.
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(spName);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                object result = ExecuteScalar(commandType, spName, commandParameters);
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return result;
            }
            else
            {
                return ExecuteScalar(commandType, spName);
            }
        }

        /// <summary>
        /// 在事务中执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        public object ExecuteScalar(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteScalar(transaction, commandType, commandText, (IDbDataParameter[])null);
        }

        /// <summary>
        /// 在事务中执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="commandType">SQLType: Query,Text,StoredProcedure（查询、文本、存储过程）</param>
        /// <param name="commandText">存储过程的名称</param>
        /// <param name="commandParameters">IDbDataParameter类的数组</param>
        public object ExecuteScalar(IDbTransaction transaction, CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            // Runs on the transaction's connection, which stays open for the caller after the
            // value is read.
            IDbCommand command = transaction.Connection.CreateCommand();
            parameHelp.PrepareCommand(command, transaction.Connection, transaction, commandType, commandText, commandParameters);
            return command.ExecuteScalar();
        }

        /// <summary>
        /// 在事务中执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="spName">存储过程的名称</param>
        /// <param name="parameterValues">使用所提供的参数值为存储过程的参数数组赋值</param>
        public object ExecuteScalar(IDbTransaction transaction, string spName, params object[] parameterValues)
        {
            // Transaction variant of the value path; an empty array goes to the three-argument
            // overload with a null parameter array.
            if ((parameterValues != null) && (parameterValues.Length > 0))
            {
                IDbDataParameter[] commandParameters = parameHelp.GetSpParameterSet(spName);
                parameHelp.AssignParameterValues(commandParameters, parameterValues);
                object result = ExecuteScalar(transaction, CommandType.StoredProcedure, spName, commandParameters);
                parameHelp.ChangeParameterValues(commandParameters, parameterValues);
                return result;
            }
            else
            {
                return ExecuteScalar(transaction, CommandType.StoredProcedure, spName);
            }
        }

        /// <summary>
        /// 执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="procEntity">实体参数化对象</param>
        public object ExecuteScalar(BaseProcEntity procEntity)
        {
            return ExecuteScalar(procEntity.GetProcName(), procEntity.GetObjects());
        }
        /// <summary>
        /// 在事务中执行返回结果集的第一行第一列SQL语句、存储过程. object
        /// </summary>
        /// <param name="transaction">一个现有的事务</param>
        /// <param name="procEntity">实体参数化对象</param>
        public object ExecuteScalar(IDbTransaction transaction, BaseProcEntity procEntity)
        {
            return ExecuteScalar(transaction, procEntity.GetProcName(), procEntity.GetObjects());
        }


        #endregion
    }

}
