/*
 * Drives SqlHelper<SqlDataProvider>, as returned by SqlServerStandIn.Db(), from end to end. It
 * runs plain SQL text with SqlParameters through every result shape, stored procedures fed by a
 * plain value array and by a BaseProcEntity, and commands inside explicit transactions on one
 * shared connection. Each database test runs its body inside WebDomain.Run and creates its own
 * tables and procedures first, and the later statements depend on that setup. The last test needs
 * no database: it checks how ParameHelp.AttachParameters fills a command's parameters from a value
 * array.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Common.DataAccess;
using Common.Entity;
using Xunit;

namespace Common.Tests
{
    /// <summary>SqlHelper as a site uses it, through the SQL Server stand-in.</summary>
    [Collection("SqlServerStandIn")]
    public class DataAccessTests
    {
        /// <summary>Procedure parameters as an entity: the output value lands in its own values array.</summary>
        public class MemberAdd : BaseProcEntity
        {
            /// <summary>
            /// Kept as a field rather than rebuilt in GetObjects, because the helper writes the
            /// output value back into the array it is given. Returning the same array every time is
            /// what lets the test read the output at index 2 after the call.
            /// </summary>
            private readonly object[] values;
            /// <summary>
            /// The slots run id, name, total to match the procedure's parameters, and the 0 only
            /// holds the place of the output.
            /// </summary>
            public MemberAdd(int id, string name) { values = new object[] { id, name, 0 }; }
            public override string GetProcName() { return "member_add"; }
            public override object[] GetObjects() { return values; }
        }

        [Fact]
        public void SqlTextWithSqlParameters()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = SqlServerStandIn.Db();
                db.ExecuteNonQuery(CommandType.Text, "create table city (id int primary key, name nvarchar(50), founded datetime, area float)");
                string[] names = { "Paris", "Parma", "Rome" };
                for (int i = 0; i < names.Length; i++)
                {
                    // Each insert must report one affected row. The rows become ids 1 to 3, with
                    // founded years 2001 to 2003 and areas 10.5, 21.0 and 31.5, and the later
                    // queries rely on these values.
                    Assert.Equal(1, db.ExecuteNonQuery(CommandType.Text, "insert into city (id, name, founded, area) values (@id, @Name, @founded, @area)",
                        new SqlParameter("@id", i + 1), new SqlParameter("@name", names[i]), new SqlParameter("@founded", new DateTime(2001 + i, 2, 3, 4, 5, 6)), new SqlParameter("@area", 10.5 * (i + 1))));
                }
                Assert.Equal(3, db.ExecuteScalar(CommandType.Text, "select count(*) from city"));

                // Only Paris and Parma start with Par, so two rows come back, and ordering by id
                // puts Paris first.
                DataTable table = db.ExecuteDataTable(CommandType.Text, "select id, name, founded from city where name like @prefix + '%' order by id", new SqlParameter("@prefix", "Par"));
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal(new object[] { 1, "Paris", new DateTime(2001, 2, 3, 4, 5, 6) }, table.Rows[0].ItemArray);

                // Ids above 1 are Parma, then Rome. The third Read must return false, which shows
                // the reader ends after those two rows.
                using (IDataReader reader = db.ExecuteReader(CommandType.Text, "select name, area from city where id > @id order by id", new SqlParameter("@id", 1)))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Parma", reader.GetString(0));
                    Assert.Equal(21.0, reader.GetDouble(1));
                    Assert.True(reader.Read());
                    Assert.False(reader.Read());
                }

                // Two statements in one text give two tables: id 3 is Rome, and the areas above
                // 20.0 are 21.0 and 31.5, a count of 2.
                DataSet set = db.ExecuteDataset(CommandType.Text, "select name from city where id = @id; select count(*) from city where area > @area",
                    new SqlParameter("@id", 3), new SqlParameter("@area", 20.0));
                Assert.Equal(2, set.Tables.Count);
                Assert.Equal("Rome", set.Tables[0].Rows[0][0]);
                Assert.Equal(2, set.Tables[1].Rows[0][0]);
            });
        }

        [Fact]
        public void StoredProcedureWithPlainValuesAndProcEntity()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = SqlServerStandIn.Db();
                db.ExecuteNonQuery(CommandType.Text, "create table member (id int primary key, name nvarchar(50))");
                db.ExecuteNonQuery(CommandType.Text, "create procedure member_add @id int, @name nvarchar(50), @total int output as "
                    + "insert into member (id, name) values (@id, @name); select @total = count(*) from member");

                // Parameters found by DeriveParameters on the first call, from the cache on the second.
                object[] values = { 1, "Ann", 0 };
                // The call returns 1 affected row and writes the procedure's output back into
                // values[2]. One member exists after Ann is added, so the total is 1.
                Assert.Equal(1, db.ExecuteNonQuery("member_add", values));
                Assert.Equal(1, values[2]);

                var entity = new MemberAdd(2, "Bob");
                // This runs the same procedure through the entity. After Bob is added the count is
                // 2, and it lands in the entity's own array.
                db.ExecuteNonQuery(entity);
                Assert.Equal(2, entity.GetObjects()[2]);
                Assert.Equal("Bob", db.ExecuteScalar(CommandType.Text, "select name from member where id = @id", new SqlParameter("@id", 2)));

                // The set without the return value is cached now; the set with it is another one.
                var parameHelp = new ParameHelp(Common.Framework.ProviderHelper<SqlDataProvider>.Instance("SqlServer", "dataGroup", "data"));
                Assert.Equal(3, parameHelp.GetSpParameterSet("member_add").Length);
                Assert.Equal(ParameterDirection.ReturnValue, parameHelp.GetSpParameterSet("member_add", true)[0].Direction);
            });
        }

        [Fact]
        public void TransactionRolledBackLeavesNoRowCommittedDoes()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = SqlServerStandIn.Db();
                db.ExecuteNonQuery(CommandType.Text, "create table ledger (id int primary key, note nvarchar(50))");
                db.ExecuteNonQuery(CommandType.Text, "create procedure ledger_add @id int, @note nvarchar(50) as insert into ledger (id, note) values (@id, @note)");
                // Both transactions share this one connection, so it must be opened before
                // GetTransaction and stay open until after the commit.
                using (IDbConnection conn = db.DataProviderUse.GetConnection())
                {
                    conn.Open();
                    using (IDbTransaction tran = db.DataProviderUse.GetTransaction(conn))
                    {
                        db.ExecuteNonQuery(tran, CommandType.Text, "insert into ledger (id, note) values (@id, @note)", new SqlParameter("@id", 1), new SqlParameter("@note", "lost"));
                        Assert.Equal(1, db.ExecuteScalar(tran, CommandType.Text, "select count(*) from ledger"));
                        tran.Rollback();
                    }
                    // This runs outside the transaction, after the rollback. A surviving row would
                    // make the count 1 instead of 0.
                    Assert.Equal(0, db.ExecuteScalar(CommandType.Text, "select count(*) from ledger"));

                    using (IDbTransaction tran = db.DataProviderUse.GetTransaction(conn))
                    {
                        db.ExecuteNonQuery(tran, "ledger_add", 2, "kept");
                        tran.Commit();
                    }
                }
                DataTable rows = db.ExecuteDataTable(CommandType.Text, "select id, note from ledger");
                // Only the committed row is left. Had the rolled-back row survived too, the joined
                // text would read 1 lost|2 kept.
                Assert.Equal("2 kept", string.Join("|", rows.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1])));
            });
        }

        [Fact]
        public void BadSqlThrowsSqlExceptionWithSqliteMessage()
        {
            WebDomain.Run(() =>
            {
                SqlException ex = Assert.Throws<SqlException>(() => SqlServerStandIn.Db().ExecuteNonQuery(CommandType.Text, "select * from no_such_table"));
                // The first error's message is compared exactly, so the failure must surface as a
                // SqlException whose message text is passed through unchanged.
                Assert.Equal("no such table: no_such_table", ex.Errors[0].Message);
            });
        }

        [Fact]
        public void AttachParametersFillsNullValuedParameters()
        {
            IDbCommand cmd = new SqlCommand();
            cmd.Parameters.Add(new SqlParameter("@a", SqlDbType.Int));
            cmd.Parameters.Add(new SqlParameter("@b", "kept"));
            cmd.Parameters.Add(new SqlParameter("@c", SqlDbType.NVarChar));
            // Values are matched by position and fill only parameters whose Value is null. @a
            // takes 1; @b keeps kept, so the second value is skipped; and @c takes c.
            ParameHelp.AttachParameters(ref cmd, 1, "not used", "c");
            Assert.Equal(new object[] { 1, "kept", "c" }, cmd.Parameters.Cast<SqlParameter>().Select(p => p.Value));
        }
    }
}
