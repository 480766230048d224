/*
 * Implements the provider factory for SQL Server by returning SqlClient objects. Connections use
 * the connection string that DataProvider loads, and GetIConvert pairs the provider with a SQL
 * Server converter.
 */
using System.Data;
using System.Data.SqlClient;

namespace Common.DataAccess
{
    /// <summary>
    /// Sql数据提供者
    /// </summary>
    public class SqlDataProvider : DataProvider
    {

        public override IDbConnection GetConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        public override IDbCommand GetCommand()
        {
            return new SqlCommand();
        }

        public override IDbCommand GetCommand(string cmdText, IDbConnection conn)
        {
            // The casts in this class throw InvalidCastException when handed objects from another
            // provider.
            return new SqlCommand(cmdText, (SqlConnection)conn);
        }

        public override IDbDataParameter[] GetParameters(int count)
        {
            // The array has count empty slots; callers create the parameters themselves.
            return new SqlParameter[count];
        }

        public override void DeriveParameters(IDbCommand command)
        {
            // SqlCommandBuilder asks the server for a stored procedure's parameters, so the
            // command needs an open connection and CommandType.StoredProcedure.
            SqlCommandBuilder.DeriveParameters((SqlCommand)command);
        }

        public override IDataReader GetDataReader(IDbCommand command, CommandBehavior behavior)
        {
            return command.ExecuteReader(behavior);
        }

        public override IDataReader GetDataReader(IDbCommand command)
        {
            return command.ExecuteReader();
        }

        public override IDbDataAdapter GetDataAdapter(IDbCommand command)
        {
            return new SqlDataAdapter((SqlCommand)command);
        }


        public override Common.DataAccess.ORMapping.IConvert GetIConvert()
        {
            return new Common.DataAccess.ORMapping.ConvertSqlServer();
        }
    }
}
