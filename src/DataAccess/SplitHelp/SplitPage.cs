/*
 * Builds SQL Server paging queries by nesting. The given query returns the rows up to the end of
 * the wanted page in the wanted order. An inner SELECT TOP takes the last rows of those by sorting
 * in reverse, and an outer SELECT puts them back in the wanted order. GetTopNum gives how many
 * rows that query should return, and GetFinalSqlDistinct builds such a query from a plain one. The
 * GetFinalSql overloads shrink the page size for a final partial page before wrapping.
 */
namespace Common.DataAccess.SplitHelp {
using System;
using System.Collections.Generic;
using System.Text;
using Common.Utilities;

	/// <summary>
    /// 实现Sql语句的分页取值
	/// </summary>
	public class SplitPage {

        /// <summary>
        /// 升序排列后把结果变成降序的SQL
        /// </summary>
        /// <param name="sql">通用的SQL语句</param>
        /// <param name="orderField">排序列</param>
        /// <param name="pageSize">页码大小</param>
        /// <returns></returns>
        internal static string GetFinalSqlAsc(string sql, string orderField, int pageSize) {

            // SQL Server accepts ORDER BY inside a derived table only together with TOP, and each
            // derived table needs an alias, hence AS T and AS T1.
            return "SELECT * FROM (SELECT TOP " + pageSize.ToString() + " * FROM (" + sql + ") AS T ORDER BY " + orderField + " DESC) AS T1 ORDER BY " + orderField + " ASC";
        }

        /// <summary>
        /// 降序排列后把结果变成升序的SQL
        /// </summary>
        /// <param name="sql">通用的SQL语句</param>
        /// <param name="orderField">排序列</param>
        /// <param name="pageSize">页码大小</param>
        /// <returns></returns>
        internal static string GetFinalSqlDesc(string sql, string orderField, int pageSize) {

            return "SELECT * FROM (SELECT TOP " + pageSize.ToString() + " * FROM (" + sql + ") AS T ORDER BY " + orderField + " ASC) AS T1 ORDER BY " + orderField + " DESC";
        }

        /// <summary>
        /// 根据升序还是降序将SQL变成符合规范的SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="orderField"></param>
        /// <param name="ascdesc"></param>
        /// <param name="pageSize"></param>
        /// <param name="count"></param>
        /// <param name="topAll"></param>
        /// <param name="currentPage"></param>
        /// <returns></returns>
        internal static string GetFinalSql(string sql, string orderField, string ascdesc, int pageSize, int count, int topAll, int currentPage) {

            // For a final partial page, the page size becomes the rows left on it. With pageSize
            // 10, count 25 and currentPage 3: 30 exceeds 25, so 10 - 30 + 25 = 5, the ternary
            // picks 5, and TOP 5 takes rows 21 to 25.
            int thisPageTopNum = currentPage * pageSize;
            if (count - thisPageTopNum < 0) {
                thisPageTopNum = pageSize - thisPageTopNum + count;
                pageSize = (pageSize - thisPageTopNum < 0) ? pageSize : thisPageTopNum;
            }
            //升序降序
            if (ascdesc.Trim().ToUpper() == "ASC") {
                return GetFinalSqlAsc(sql, orderField, pageSize);
            } else {
                return GetFinalSqlDesc(sql, orderField, pageSize);
            }
        }

        /// <summary>
        /// 根据升序还是降序将SQL变成符合规范的SQL
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="orderField">多个排序字段</param>
        /// <param name="ascdesc">升序降序</param>
        /// <param name="pageSize">页码大小</param>
        /// <param name="count">总共的记录数</param>
        /// <param name="topAll">TOP的数量</param>
        /// <param name="currentPage">当前页码值，从0开始</param>
        /// <returns></returns>
        internal static string GetFinalSql(string sql, string[] orderField, string[] ascdesc, int pageSize, int count, int topAll, int currentPage) {

            // Same page-size adjustment as in the single-field overload.
            int thisPageTopNum = currentPage * pageSize;
            if (count - thisPageTopNum < 0) {
                thisPageTopNum = pageSize - thisPageTopNum + count;
                pageSize = (pageSize - thisPageTopNum < 0) ? pageSize : thisPageTopNum;
            }

            #region 最内层升降序程序

            // The inner order reverses each field's direction so that TOP picks the last pageSize
            // rows, and the outer order below restores the requested directions. ascdesc needs at
            // least as many entries as orderField.
            string finalOrderAsc = "";
            for (int i = 0; i < orderField.Length; i++) {
                if (i > 0) {
                    finalOrderAsc = finalOrderAsc + ",";
                }
                if (ascdesc[i].ToUpper() == "ASC") {
                    finalOrderAsc = finalOrderAsc + orderField[i] + " Desc";
                } else {
                    finalOrderAsc = finalOrderAsc + orderField[i] + " Asc";
                }
            }
            #endregion

            #region 最外层排序程序

            string finalOrderDesc = "";
            for (int i = 0; i < orderField.Length; i++) {
                if (i > 0) {
                    finalOrderDesc = finalOrderDesc + ",";
                }
                if (ascdesc[i].ToUpper() == "ASC") {
                    finalOrderDesc = finalOrderDesc + orderField[i] + " Asc";
                } else {
                    finalOrderDesc = finalOrderDesc + orderField[i] + " Desc";
                }
            }
            #endregion

            // A page wholly past the end makes the size negative. For example, currentPage 5 with
            // pageSize 10 and count 25 gives 10 - 50 + 25 = -15, so TOP 0 is used instead.
            if (pageSize < 0) pageSize = 0;

            return "SELECT * FROM (SELECT TOP " + pageSize.ToString() + " * FROM (" + sql + ") AS T ORDER BY " + finalOrderAsc + ") AS T1 ORDER BY " + finalOrderDesc;
        }


        /// <summary>
        /// 分页取数据
        /// </summary>
        /// <param name="sql">需要住入的sql语句</param>
        /// <param name="ascDescClass"><see cref="AscDescClass"/>是用来指定按那几个排序的</param>
        /// <param name="pageSize">每页有Size条数据</param>
        /// <param name="count">所有页加起来总共有Count条数据</param>
        /// <param name="topAll">所有数据的个数</param>
        /// <param name="currentPage">当前页</param>
        /// <returns></returns>
        public static string GetFinalSql(string sql, AscDescClass ascDescClass, int pageSize, int count, int topAll, int currentPage) {
            // Unpacks the sort fields and their directions into the parallel arrays the overload
            // above reads.
            return GetFinalSql(
                            sql,
                            ascDescClass.GetFieldSorts(),
                            ascDescClass.GetFieldAscDesc(),
                            pageSize,
                            count,
                            topAll,
                            currentPage);
        }

        /// <summary>
        /// 分页取数据，带 Disctinct 关键字
        /// </summary>
        /// <param name="sqlTable">需要住入的sql语句</param>
        /// <param name="topNum">top 此值的数据进行取出操作， 指定一个足够大的数值</param>
        /// <param name="ascDesc"><see cref="AscDescClass"/>是用来指定按那几个排序的</param>
        /// <param name="pageSize">每页有Size条数据</param>
        /// <param name="count">所有页加起来总共有Count条数据</param>
        /// <param name="currentPage">当前页</param>
        /// <returns></returns>
        public static string GetFinalSqlDistinct(string sqlTable, int topNum, AscDescClass ascDesc, int pageSize, int count, int currentPage) {
            // Duplicates are removed first. Then only the first topNum distinct rows in the
            // requested order are kept, which is the query shape the nesting in GetFinalSql
            // expects; topNum is passed on there as topAll.
            sqlTable = string.Format("select distinct * from ({0}) as ti1", sqlTable);
            sqlTable = string.Format("select top {0} * from ({1}) as ti2 order by {2}", topNum, sqlTable, ascDesc.GetAscDesString());
            return GetFinalSql(sqlTable
                        , ascDesc
                        , pageSize
                        , count
                        , topNum
                        , currentPage);
        }

        /// <summary>
        /// 获取分页取数据的时候最顶部数据数
        /// </summary>
        /// <param name="currentPage"></param>
        /// <param name="pagesize"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static int GetTopNum(int currentPage, int pagesize, int count) {
            // Gives the rows up to the end of the current page, capped at count. With pagesize 10
            // and count 25, page 2 gives 20. Page 3 gives 30, leaving 5 rows, and since 5 is below
            // 10 the result is 25. Page 5 gives -15, also replaced by 25.
            int thisPageTopNum = currentPage * pagesize;
            if (count - thisPageTopNum < 0) {
                thisPageTopNum = pagesize - thisPageTopNum + count;
                if (pagesize - thisPageTopNum > 0) {
                    thisPageTopNum = count;
                }
            }
            return thisPageTopNum;
        }
	}

}
