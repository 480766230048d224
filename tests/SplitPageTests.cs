/*
 * Checks the paging helpers over a table of 25 rows with a page size of 10. AscDescClass builds an
 * ORDER BY list, and SplitPage wraps a query in two nested TOP queries to select one page, with
 * GetTopNum supplying how many rows the inner query takes. TableHelp copies one page of rows out
 * of a DataTable.
 */
using System.Data;
using System.Linq;
using Common.DataAccess.SplitHelp;
using Common.Web.Data;
using Xunit;

namespace Common.Tests
{
    public class SplitPageTests
    {
        /// <summary>
        /// Adds id a second time. The tests show that this second add is ignored, so the order
        /// stays id desc, name asc.
        /// </summary>
        private static AscDescClass IdDescNameAsc()
        {
            var sort = new AscDescClass("id", AscDescEnum.desc);
            sort.Add("name", AscDescEnum.asc);
            sort.Add("id", AscDescEnum.asc);
            return sort;
        }

        [Fact]
        public void AscDescClassJoinsFieldsInOrderKeepingTheFirstDirection()
        {
            var sort = IdDescNameAsc();
            Assert.Equal("id desc,name asc", sort.GetAscDesString());
            sort.Remove("id");
            // Removing a field that is not in the list changes nothing.
            sort.Remove("absent");
            Assert.Equal("name asc", sort.GetAscDesString());
            sort.Clear();
            Assert.Equal("", sort.GetAscDesString());
        }

        [Fact]
        public void FinalSqlTakesThePageByReversedTopForMiddleLastAndPastEndPages()
        {
            const string sql = "select * from t";
            // The inner query takes the last TOP n of the first topNum rows by using the reversed
            // order (id Asc,name Desc). The outer query then restores the requested order.
            const string middle = "SELECT * FROM (SELECT TOP 10 * FROM (select * from t) AS T ORDER BY id Asc,name Desc) AS T1 ORDER BY id Desc,name Asc";
            // Page size 10 over 25 rows: page 2 holds 10 rows, page 3 the last 5, page 4 none.
            Assert.Equal(middle, SplitPage.GetFinalSql(sql, IdDescNameAsc(), 10, 25, 20, 2));
            // On the last page, TOP is the number of rows left, 25 - 20 = 5. Past the end it is 0
            // rather than a negative count.
            Assert.Equal(middle.Replace("TOP 10", "TOP 5"), SplitPage.GetFinalSql(sql, IdDescNameAsc(), 10, 25, 25, 3));
            Assert.Equal(middle.Replace("TOP 10", "TOP 0"), SplitPage.GetFinalSql(sql, IdDescNameAsc(), 10, 25, 25, 4));

            // GetTopNum is the page number times the page size, capped at the total: 2*10 = 20,
            // while 3*10 = 30 is cut down to 25.
            Assert.Equal(20, SplitPage.GetTopNum(2, 10, 25));
            Assert.Equal(25, SplitPage.GetTopNum(3, 10, 25));

            // The distinct variant first takes TOP topNum rows of the DISTINCT result in the
            // requested order. It then applies the same reversed-TOP wrapping as GetFinalSql.
            const string inner = "select top 25 * from (select distinct * from (select * from t) as ti1) as ti2 order by id desc,name asc";
            Assert.Equal("SELECT * FROM (SELECT TOP 5 * FROM (" + inner + ") AS T ORDER BY id Asc,name Desc) AS T1 ORDER BY id Desc,name Asc",
                SplitPage.GetFinalSqlDistinct(sql, SplitPage.GetTopNum(3, 10, 25), IdDescNameAsc(), 10, 25, 3));
            Assert.Equal(middle.Replace("select * from t", inner.Replace("top 25", "top 20")),
                SplitPage.GetFinalSqlDistinct(sql, SplitPage.GetTopNum(2, 10, 25), IdDescNameAsc(), 10, 25, 2));
        }

        [Fact]
        public void GetSplitTableCopiesOnePageStartingAtPageOne()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("n", typeof(int));
            for (int i = 0; i < 25; i++) dt.Rows.Add(i);

            // Page numbers start at 1, so page 2 holds rows 10 through 19.
            int[] Page(int page) => TableHelp.GetSplitTable(dt, page, 10).Rows.Cast<DataRow>().Select(r => (int)r["n"]).ToArray();
            Assert.Equal(Enumerable.Range(10, 10), Page(2));
            Assert.Equal(Enumerable.Range(20, 5), Page(3));
            // A page past the end still returns a table with the source's columns but no rows. The
            // source table keeps all 25 of its rows.
            DataTable past = TableHelp.GetSplitTable(dt, 4, 10);
            Assert.Equal(0, past.Rows.Count);
            Assert.Equal("n", past.Columns[0].ColumnName);
            Assert.Equal(25, dt.Rows.Count);
        }
    }
}
