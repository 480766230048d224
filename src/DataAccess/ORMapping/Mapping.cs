/*
 * Builds SQL text as an ordered list of fragments and runs it through one reusable ADO.NET
 * command. Each AddSql overload appends a fragment, and those carrying a value also register a
 * parameter with the IConvert, which later copies its parameters onto Cmd. The CRUD helpers reset
 * the list and write the head of a statement, and callers may then append more fragments, such as
 * a where clause. An Execute method then joins the fragments with spaces, attaches the parameters
 * and runs the command. Fragments are emitted in the order they were added, so calls must follow
 * the SQL's own order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common.Utilities;
using System.Data;
using Common.DataAccess.SplitHelp;
namespace Common.DataAccess.ORMapping
{

    /// <summary>
    /// 在关系映射之中参数的顺序很重要---------在解析的时候用到
    /// </summary>
    public abstract class Mapping
    {
        /// <summary>
        /// Created once by the constructor and reused by every Execute call; InitCmd rewrites its
        /// text and parameters each time.
        /// </summary>
        protected IDbCommand Cmd;
        protected IConvert iconvert;

        public abstract DataTable Select(List<string> tables, List<string> fields, string where, ListDic<string, object> sqlParams, AscDescClass ascDesc, int currentPage, int pageSize,
            out int count, IDbConnection conn);
        public abstract DataTable Select(string tables, string fields, string where, ListDic<string, object> sqlParams, AscDescClass ascDesc, int currentPage, int pageSize,
            out int count, System.Data.SqlClient.SqlConnection conn);
        /// <summary>
        /// 初始化命令对象
        /// </summary>
        /// <param name="conn"></param>
        protected void InitCmd(IDbConnection conn)
        {
            // Emptied first so that parameters from an earlier run are gone before
            // SetCommandParameters fills the collection again.
            Cmd.Parameters.Clear();

            Cmd.CommandText = ToSql();
            iconvert.SetCommandParameters(Cmd);

            // Only a closed connection is opened here, and nothing in this class closes it, so the
            // caller owns the connection's lifetime.
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            Cmd.Connection = conn;
        }

        /// <summary>
        /// 把一系列的sql字符合并为一个sql
        /// </summary>
        /// <returns></returns>
        protected string ToSql()
        {
            // Joins the fragments with one space between each and none at the end: "select ", "a",
            // ",", "b" gives "select  a , b". An empty list yields an empty string.
            System.Text.StringBuilder b = new StringBuilder();
            int i;
            for (i = 0; i < listUnitSql.Count - 1; i++)
            {
                b.Append(listUnitSql[i].ToSqlPart());
                b.Append(" ");
            }
            if (listUnitSql.Count > 0)
            {
                b.Append(listUnitSql[i].ToSqlPart());
            }
            return b.ToString();
        }

        /// <summary>
        /// 存放一些列sql字符
        /// </summary>
        protected List<IUnitSql> listUnitSql = new List<IUnitSql>();

        public Mapping(IConvert iconvert)
        {
            this.iconvert = iconvert;

            // The command comes from the IConvert, so its concrete type matches the provider that
            // renders the fragments.
            Cmd = this.iconvert.GetCommand();
            Cmd.CommandType = CommandType.Text;
        }


        /// <summary>
        /// 清除全部
        /// </summary>
        public void Clear()
        {
            // Resets only the fragment list and Cmd's parameters; the IConvert is not touched
            // here.
            listUnitSql.Clear();
            Cmd.Parameters.Clear();
        }
        /// <summary>
        /// 添加sql参数
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="paramValue"></param>
        public void AddSql(string paramName, object paramValue)
        {
            AddSql(paramName, paramValue, ParameterDirection.Input);
        }
        /// <summary>
        /// 添加带类型的sql参数
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="paramValue"></param>
        /// <param name="direction"></param>
        public void AddSql(string paramName, object paramValue, ParameterDirection direction)
        {
            // The fragment renders the parameter reference through the IConvert, while the value
            // is registered separately, so the two stay linked only by paramName.
            UnitSqlParam u = new UnitSqlParam(paramName, paramValue, iconvert);
            listUnitSql.Add(u);

            iconvert.AddIDbDataParameter(paramName, paramValue, direction);
        }

        /// <summary>
        /// 添加原始sql
        /// </summary>
        /// <param name="partSql"></param>
        public void AddSql(string partSql)
        {
            UnitSqlOther u = new UnitSqlOther(partSql);
            listUnitSql.Add(u);
        }
        /// <summary>
        /// 添加sql通过字段
        /// 如: aa>bb
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="fieldName"></param>
        /// <param name="oper"></param>
        /// <param name="fieldValue"></param>
        public void AddSql(string paramName, string fieldName, OperType oper, object fieldValue)
        {
            UnitSqlFieldOperValue u = new UnitSqlFieldOperValue(paramName, fieldName, oper, fieldValue, iconvert);
            listUnitSql.Add(u);

            // Registered without a direction, unlike the three-argument overload above.
            iconvert.AddIDbDataParameter(paramName, fieldValue);
        }

        //----------------------------------------------------------------封装ado.net方法
        public int ExecuteNonQuery(IDbConnection conn)
        {
            InitCmd(conn);
            return Cmd.ExecuteNonQuery();
        }
        public object ExecuteScalar(IDbConnection conn)
        {
            InitCmd(conn);
            return Cmd.ExecuteScalar();
        }
        public IDataReader ExecuteReader(IDbConnection conn)
        {
            InitCmd(conn);
            return Cmd.ExecuteReader();
        }
        public DataTable ExecuteDataTable(IDbConnection conn)
        {
            InitCmd(conn);
            DataSet ds = new DataSet();
            IDbDataAdapter adapter = iconvert.GetDataAdapter();
            adapter.SelectCommand = Cmd;
            adapter.Fill(ds);
            // Only the first table the adapter fills is returned; any further result sets are
            // dropped.
            return ds.Tables[0];
        }


        //--------------------------------------基本的crud
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="tableName"></param>
        public void Delete(string tableName)
        {
            Clear();

            AddSql("delete from " + tableName + " ");
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="tables"></param>
        public void Select(List<string> fields, List<string> tables)
        {
            // Fields and tables must each hold at least one entry, because the last entry is
            // appended after the loop at the index where the loop stopped, which for an empty list
            // is 0 and throws.
            Clear();

            AddSql("select ");
            int i;
            for (i = 0; i < fields.Count - 1; i++)
            {
                AddSql(fields[i]);
                AddSql(",");
            }
            AddSql(fields[i]);

            AddSql(" from ");

            for (i = 0; i < tables.Count - 1; i++)
            {
                AddSql(tables[i]);
                AddSql(",");
            }
            AddSql(tables[i]);
        }
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="ldFieldValues"></param>
        /// <param name="tableName"></param>
        public void Insert(ListDic<string, object> ldFieldValues, string tableName)
        {
            // An empty map leaves the current fragments and parameters as they were, since Clear
            // runs only inside this branch.
            if (ldFieldValues.Count > 0)
            {
                Clear();

                AddSql("insert into " + tableName + "(");
                int i;
                for (i = 0; i < ldFieldValues.Count - 1; i++)
                {
                    AddSql(ldFieldValues.IndexOfKey(i));
                    AddSql(",");
                }
                AddSql(ldFieldValues.IndexOfKey(i));
                AddSql(") values(");
                for (i = 0; i < ldFieldValues.Count - 1; i++)
                {
                    // Column names go in as plain text and values as parameter fragments named
                    // after their column, in the same index order, so column n lines up with value
                    // n.
                    AddSql(ldFieldValues.IndexOfKey(i), ldFieldValues.IndexOfValue(i));
                    AddSql(",");
                }
                AddSql(ldFieldValues.IndexOfKey(i), ldFieldValues.IndexOfValue(i));
                AddSql(");");
            }

        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="ldFieldValues"></param>
        /// <param name="tableName"></param>
        public void Update(ListDic<string, object> ldFieldValues, string tableName)
        {
            if (ldFieldValues.Count > 0)
            {
                Clear();

                AddSql("Update " + tableName + " Set ");
                int i;
                for (i = 0; i < ldFieldValues.Count - 1; i++)
                {
                    // Each key serves as both parameter name and column, giving name = parameter
                    // pairs separated by commas. No where clause is added, so callers append one
                    // with AddSql before executing.
                    AddSql(ldFieldValues.IndexOfKey(i), ldFieldValues.IndexOfKey(i), OperType.Equals, ldFieldValues.IndexOfValue(i));
                    AddSql(",");
                }
                AddSql(ldFieldValues.IndexOfKey(i), ldFieldValues.IndexOfKey(i), OperType.Equals, ldFieldValues.IndexOfValue(i));



            }
        }
    }
}
