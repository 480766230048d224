/*
 * Runs a paged SQL Server query as one batch. The batch counts the matching rows into an output
 * parameter, numbers the rows with ROW_NUMBER inside a common table expression, and selects only
 * the requested page. The list overload builds the text through Mapping's fragment list and
 * executes it on the shared command. The string overload only splits comma-separated lists and
 * delegates.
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
    /// 使用sql语句的orm
    /// </summary>
    public class MappingSql : Mapping
    {

        public MappingSql(IConvert iconvert)
            : base(iconvert)
        {

        }

        /// <summary>
        /// 使用Sql语句
        /// </summary>
        public override DataTable Select(List<string> tables, List<string> fields, string where, ListDic<string, object> sqlParams, AscDescClass ascDesc, int currentPage, int pageSize,
            out int count, IDbConnection conn)
        {
            // A random six-letter suffix names the common table expression and its row-number
            // column.
            string strRand = string.Format("Temp_{0}", Common.StrHelp.Random.GetRandomWord(6, Common.StrHelp.RandomWordType.WordNoNum));
            string rownumber = "rownumber" + strRand;

            //获取 fields名称     table.fieldname  写法会改为  fieldname  as  xx
            List<string> l = new List<string>();
            for (int i = 0; i < fields.Count; i++)
            {
                string a = fields[i];
                // Keeps only the text after the last dot, so "t.name" becomes "name"; these bare
                // names form the expression's column list and the outer select list.
                string[] arr = a.Split(new char[] { '.' });
                l.Add(arr[arr.Length - 1]);
            }
            //得到 Temp (xx=xx)里面的 xx
            StringBuilder sF = new StringBuilder();
            for (int i = 0; i < l.Count - 1; i++)
            {
                sF.Append(l[i]);
                sF.Append(",");
            }
            if (l.Count > 0)
                sF.Append(l[l.Count - 1]);

            //得到类似这样的 Fields  t.geo,t.name
            StringBuilder xF = new StringBuilder();
            for (int i = 0; i < fields.Count - 1; i++)
            {
                xF.Append(fields[i]);
                xF.Append(",");
            }
            if (fields.Count > 0)
                xF.Append(fields[fields.Count - 1]);

            //得到类似这样的 tables  t1,t2
            StringBuilder xT = new StringBuilder();
            for (int i = 0; i < tables.Count - 1; i++)
            {
                xT.Append(tables[i]);
                xT.Append(",");
            }
            if (tables.Count > 0)
                xT.Append(tables[tables.Count - 1]);

            if (sqlParams != null)
            {
                for (int i = 0; i < sqlParams.Count; i++)
                {
                    AddSql(sqlParams.IndexOfKey(i), sqlParams.IndexOfValue(i), ParameterDirection.Input);
                }
            }
            // Holds the total row count; the batch assigns it through @count, and it is read back
            // after execution.
            AddSql("count", 0, ParameterDirection.InputOutput);

            string where1;
            // A null or empty filter becomes 1=1, so the where keyword in the generated text
            // always has a condition.
            if (where == null || where == "")
                where1 = "1=1";
            else
                where1 = where;

            // With currentPage 3 and pageSize 10, rows 21 through 30 are returned; pages are
            // numbered from 1.
            long firstRow = (currentPage - 1) * pageSize + 1;
            long lastRow = firstRow + pageSize - 1;
            string rowRange = string.Format("{0} between {1} and {2}", rownumber, firstRow, lastRow);

            // Clear touches only the fragment list and Cmd.Parameters, not the IConvert, so the
            // parameters registered above survive it; only their fragments are dropped.
            Clear();

            AddSql(string.Format("select @count=count(*) from {0} where {1};", xT.ToString(), where1));
            AddSql(string.Format("With {0}({1}, {2}) as (", strRand, rownumber, sF.ToString()));
            // ascDesc supplies the ordering that decides which rows fall on each page.
            AddSql(string.Format("select ROW_NUMBER() over(order by {0}) as {1}, {2} from {3} where {4}", ascDesc.GetAscDesString(),
                rownumber, xF.ToString(), xT.ToString(), where1));

            AddSql(")\r\n");

            AddSql(string.Format("select {0} from {1} where {2}", sF.ToString(), strRand, rowRange));

            DataTable table = ExecuteDataTable(conn);
            // Read after ExecuteDataTable, once the batch has run and set the value.
            count = (int)((IDataParameter)Cmd.Parameters["count"]).Value;
            return table;
        }
        public override DataTable Select(string tables, string fields, string where, ListDic<string, object> sqlParams, AscDescClass ascDesc, int currentPage, int pageSize, out int count, System.Data.SqlClient.SqlConnection conn)
        {

            List<string> listTables = new List<string>();
            // Splits on commas without trimming, so spaces around names stay in the SQL text.
            string[] arrTable = tables.Split(new char[] { ',' });
            for (int i = 0; i < arrTable.Length; i++)
            {
                listTables.Add(arrTable[i]);
            }

            List<string> listFields = new List<string>();
            string[] arrFields = fields.Split(new char[] { ',' });
            for (int i = 0; i < arrFields.Length; i++)
            {
                listFields.Add(arrFields[i]);
            }
            return Select(listTables, listFields, where, sqlParams, ascDesc, currentPage, pageSize, out count, conn);

        }

    }
}
