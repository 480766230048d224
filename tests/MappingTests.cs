/*
 * Exercises the Mapping SQL builder and a BaseDataEntity subclass against the database from
 * SqlServerStandIn. It covers insert, update, delete and select through Mapping, the WHERE clause
 * each OperType produces, paging with a total count through MappingSql, and entity changes and
 * selects keyed by primary key. Each statement gets a fresh Mapping from a new converter. Rows
 * turns each result into a string for comparison. The xUnit collection keeps these tests from
 * running in parallel with others in "SqlServerStandIn".
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Common.DataAccess;
using Common.DataAccess.ORMapping;
using Common.DataAccess.SplitHelp;
using Common.Entity;
using Common.StrHelp;
using Common.Utilities;
using Xunit;

namespace Common.Tests
{
    /// <summary>The SQL builder and table entities against the database, through the SQL Server stand-in.</summary>
    [Collection("SqlServerStandIn")]
    public class MappingTests
    {
        /// <summary>A table entity shaped as BaseDataEntity's class comment shows: a DataTable of the table's columns.</summary>
        public class TableEntity : BaseDataEntity
        {
            /// <summary>
            /// These are the key column names given to the constructor, which GetPrimaryKeys turns
            /// into pairs.
            /// </summary>
            private readonly string[] keys;

            public TableEntity(string table, string[] keys, params string[] columns)
            {
                this.keys = keys;
                // dt and currentRow are inherited. Columns are typed object so they accept any
                // value, and currentRow -1 means no row is selected until NewItem or
                // SetCurrentRow.
                dt = new DataTable(table);
                foreach (string column in columns) dt.Columns.Add(column, typeof(object));
                currentRow = -1;
            }

            /// <summary>
            /// The getter reads through GetValueFromName. The setter writes into the DefaultView
            /// row at currentRow, so a row must be selected first.
            /// </summary>
            public object this[string column]
            {
                get { return GetValueFromName(column); }
                set { dt.DefaultView[currentRow][column] = value; }
            }

            public override string MyClassName() { return dt.TableName; }
            public override ListDic<string, string> GetPrimaryKeys() { return Pairs(keys); }
            public override ListDic<string, string> GetTableColumns() { return Pairs(dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)); }
            /// <summary>
            /// MemberwiseClone is shallow, so a clone shares this entity's DataTable and key array.
            /// </summary>
            protected override object MyClone() { return MemberwiseClone(); }

            private static ListDic<string, string> Pairs(IEnumerable<string> names)
            {
                var pairs = new ListDic<string, string>();
                // Each name is paired with an empty string as its value.
                foreach (string name in names) pairs.Add(name, "");
                return pairs;
            }
        }

        /// <summary>The fruit table: ids 1..5 with qty equal to id.</summary>
        private static SqlHelper<SqlDataProvider> Fruit(string table)
        {
            SqlHelper<SqlDataProvider> db = SqlServerStandIn.Db();
            // The table name is concatenated into the SQL so each test can use its own table. qty
            // is bound to the same @id parameter, so apple gets id 1 and qty 1, up to apricot with
            // id 5 and qty 5.
            db.ExecuteNonQuery(CommandType.Text, "create table " + table + " (id int primary key, name nvarchar(50), qty int)");
            string[] names = { "apple", "banana", "grape", "pineapple", "apricot" };
            for (int i = 0; i < names.Length; i++)
            {
                db.ExecuteNonQuery(CommandType.Text, "insert into " + table + " (id, name, qty) values (@id, @name, @id)", new SqlParameter("@id", i + 1), new SqlParameter("@name", names[i]));
            }
            return db;
        }

        /// <summary>A new mapping: each one needs its own converter, which collects its parameters.</summary>
        private static Mapping NewMapping(SqlHelper<SqlDataProvider> db) { return db.DataProviderUse.GetIConvert().GetNewMapping(); }

        /// <summary>
        /// Values in a row are joined with spaces and rows with "|", as in "1 apple 9|3 plum 7".
        /// </summary>
        private static string Rows(DataTable table) { return string.Join("|", table.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray))); }

        private static ListDic<string, object> Fields(params object[] namesAndValues)
        {
            var fields = new ListDic<string, object>();
            // Arguments alternate name, value, so an even count is expected.
            for (int i = 0; i < namesAndValues.Length; i += 2) fields.Add((string)namesAndValues[i], namesAndValues[i + 1]);
            return fields;
        }

        [Fact]
        public void MappingInsertUpdateDeleteSelect()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = SqlServerStandIn.Db();
                db.ExecuteNonQuery(CommandType.Text, "create table crate (id int primary key, name nvarchar(50), qty int)");
                // One connection is opened here and passed to every Execute call in this test.
                using (IDbConnection conn = db.DataProviderUse.GetConnection())
                {
                    conn.Open();
                    Mapping map;
                    foreach (object[] row in new[] { new object[] { 1, "apple", 5 }, new object[] { 2, "pear", 6 }, new object[] { 3, "plum", 7 } })
                    {
                        map = NewMapping(db);
                        map.Insert(Fields("id", row[0], "name", row[1], "qty", row[2]), "crate");
                        // ExecuteNonQuery returns the affected row count, so each insert reports
                        // 1.
                        Assert.Equal(1, map.ExecuteNonQuery(conn));
                    }

                    map = NewMapping(db);
                    map.Update(Fields("qty", 9), "crate");
                    // The " where " text is added by hand before the condition; this one names
                    // "key" as its first argument and "id" as the column, and the update still
                    // hits one row.
                    map.AddSql(" where ");
                    map.AddSql("key", "id", OperType.Equals, 1);
                    Assert.Equal(1, map.ExecuteNonQuery(conn));

                    map = NewMapping(db);
                    map.Delete("crate");
                    map.AddSql(" where ");
                    map.AddSql("id", "id", OperType.Equals, 2);
                    Assert.Equal(1, map.ExecuteNonQuery(conn));

                    map = NewMapping(db);
                    map.Select(new List<string> { "count(*)" }, new List<string> { "crate" });
                    // After row 2 is deleted, two rows remain, so count(*) is 2.
                    Assert.Equal(2, map.ExecuteScalar(conn));

                    map = NewMapping(db);
                    map.Select(new List<string> { "name", "qty" }, new List<string> { "crate" });
                    map.AddSql(" where ");
                    map.AddSql("id", "id", OperType.Equals, 1);
                    using (IDataReader reader = map.ExecuteReader(conn))
                    {
                        Assert.True(reader.Read());
                        // apple's qty now reads 9 because of the earlier update.
                        Assert.Equal("apple 9", reader.GetString(0) + " " + reader.GetInt32(1));
                        Assert.False(reader.Read());
                    }

                    map = NewMapping(db);
                    map.Select(new List<string> { "id", "name", "qty" }, new List<string> { "crate" });
                    map.AddSql(" order by id");
                    // The final table holds id 1 with qty 9 and id 3 unchanged; id 2 is gone.
                    Assert.Equal("1 apple 9|3 plum 7", Rows(map.ExecuteDataTable(conn)));
                }
            });
        }

        [Fact]
        public void EachOperTypeSelectsItsRows()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = Fruit("fruit_oper");
                // Each case holds an operator, a column, a value and the ids expected. Like "ap"
                // finds apple, grape, pineapple and apricot; LeftLike "apple" finds names ending
                // in it (1, 4); RightLike "ap" finds names starting with it (1, 5). NotLike "ap"
                // expects 2, 3 and 4, the names not starting with "ap".
                var cases = new[]
                {
                    new object[] { OperType.Equals, "qty", 3, "3" },
                    new object[] { OperType.NotEquals, "qty", 3, "1,2,4,5" },
                    new object[] { OperType.GreaterThan, "qty", 3, "4,5" },
                    new object[] { OperType.GreaterOrEquals, "qty", 3, "3,4,5" },
                    new object[] { OperType.LessThan, "qty", 3, "1,2" },
                    new object[] { OperType.LessOrEquals, "qty", 3, "1,2,3" },
                    new object[] { OperType.Like, "name", "ap", "1,3,4,5" },
                    new object[] { OperType.LeftLike, "name", "apple", "1,4" },
                    new object[] { OperType.RightLike, "name", "ap", "1,5" },
                    new object[] { OperType.NotLike, "name", "ap", "2,3,4" },
                };
                using (IDbConnection conn = db.DataProviderUse.GetConnection())
                {
                    conn.Open();
                    foreach (object[] c in cases)
                    {
                        Mapping map = NewMapping(db);
                        map.Select(new List<string> { "id" }, new List<string> { "fruit_oper" });
                        map.AddSql(" where ");
                        map.AddSql("value", (string)c[1], (OperType)c[0], c[2]);
                        map.AddSql(" order by id");
                        // The operator name is put in front of both sides so a failing case is
                        // identified in the message.
                        Assert.Equal(c[0] + " " + c[3], c[0] + " " + Rows(map.ExecuteDataTable(conn)).Replace("|", ","));
                    }
                }
            });
        }

        [Fact]
        public void MappingSqlSelectGivesOnePageAndTheCount()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = Fruit("fruit_page");
                int count;
                using (IDbConnection conn = db.DataProviderUse.GetConnection())
                {
                    // With 2 and 2 the result is the second page of two rows, ids 3 and 4. count
                    // is the total of 5 rows, not the page size.
                    DataTable page = ((MappingSql)NewMapping(db)).Select(new List<string> { "fruit_page" }, new List<string> { "id", "name" }, null, null,
                        new AscDescClass("id", AscDescEnum.asc), 2, 2, out count, conn);
                    Assert.Equal("3 grape|4 pineapple", Rows(page));
                    Assert.Equal(5, count);

                    // With @min bound to 1, ids 2 to 5 qualify, so count is 4. In descending order
                    // they run 5, 4, 3, 2, and the second page of two is 3 then 2.
                    page = ((MappingSql)NewMapping(db)).Select("fruit_page", "id,qty", "qty > @min", Fields("min", 1),
                        new AscDescClass("id", AscDescEnum.desc), 2, 2, out count, (SqlConnection)conn);
                    Assert.Equal("3 3|2 2", Rows(page));
                    Assert.Equal(4, count);
                }
            });
        }

        [Fact]
        public void EntityInsertUpdateDeleteByPrimaryKey()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = SqlServerStandIn.Db();
                db.ExecuteNonQuery(CommandType.Text, "create table player (id int primary key, name nvarchar(50))");
                // score has a two-column primary key, which tests keyed statements with more than
                // one key column.
                db.ExecuteNonQuery(CommandType.Text, "create table score (pid int, game nvarchar(20), points int, primary key (pid, game))");
                var player = new TableEntity("player", new[] { "id" }, "id", "name");
                var score = new TableEntity("score", new[] { "pid", "game" }, "pid", "game", "points");
                using (IDbConnection conn = db.DataProviderUse.GetConnection())
                {
                    conn.Open();
                    foreach (object[] row in new[] { new object[] { 1, "Ann" }, new object[] { 2, "Bob" } })
                    {
                        // NewItem adds a row and selects it, so the indexer writes land in that
                        // row.
                        player.NewItem();
                        player["id"] = row[0];
                        player["name"] = row[1];
                        player.Insert(db.DataProviderUse.GetIConvert(), conn);
                    }
                    foreach (object[] row in new[] { new object[] { 1, "chess", 10 }, new object[] { 1, "go", 20 }, new object[] { 2, "chess", 30 } })
                    {
                        score.NewItem();
                        score["pid"] = row[0];
                        score["game"] = row[1];
                        score["points"] = row[2];
                        score.Insert(db.DataProviderUse.GetIConvert(), conn);
                    }

                    player.SetCurrentRow(0);
                    player["name"] = "Anna";
                    IConvert convert = db.DataProviderUse.GetIConvert();
                    player.Update(convert, conn);
                    // The command text is read from the same converter after Update. The part
                    // before "where" must not name id, so key columns appear only in the WHERE
                    // clause and not in the SET list.
                    string sql = convert.GetCommand().CommandText;
                    Assert.DoesNotContain("id", sql.Substring(0, sql.IndexOf("where")));

                    score.SetCurrentRow(0);
                    score["points"] = 11;
                    convert = db.DataProviderUse.GetIConvert();
                    score.Update(convert, conn);
                    sql = convert.GetCommand().CommandText;
                    // Both columns of the composite key stay out of the SET part.
                    Assert.DoesNotContain("pid", sql.Substring(0, sql.IndexOf("where")));
                    Assert.DoesNotContain("game", sql.Substring(0, sql.IndexOf("where")));

                    player.SetCurrentRow(1);
                    // Row 1 of player is Bob, and row 1 of score is (1, go); each is deleted by
                    // its key.
                    player.Delete(db.DataProviderUse.GetIConvert(), conn);
                    score.SetCurrentRow(1);
                    score.Delete(db.DataProviderUse.GetIConvert(), conn);
                }
                Assert.Equal("1 Anna", Rows(db.ExecuteDataTable(CommandType.Text, "select id, name from player order by id")));
                // What remains is Ann renamed to Anna, the updated (1, chess) with 11 points, and
                // (2, chess); (1, go) is gone.
                Assert.Equal("1 chess 11|2 chess 30", Rows(db.ExecuteDataTable(CommandType.Text, "select pid, game, points from score order by pid, game")));
            });
        }

        [Fact]
        public void EntitySelectMappingFiltersAndPages()
        {
            WebDomain.Run(() =>
            {
                SqlHelper<SqlDataProvider> db = Fruit("fruit_entity");
                int count;
                using (IDbConnection conn = db.DataProviderUse.GetConnection())
                {
                    var filter = new TableEntity("fruit_entity", new[] { "id" }, "id", "name", "qty");
                    filter.NewItem();
                    filter["name"] = "grape";
                    // With only name set on the new row, the select returns just the grape row.
                    Assert.Equal("3 grape 3", Rows(filter.Select_Mapping(db.DataProviderUse.GetIConvert(), conn)));

                    var all = new TableEntity("fruit_entity", new[] { "id" }, "id", "name", "qty");
                    // Sorted by name descending the order is pineapple, grape, banana, apricot,
                    // apple, so page 2 of size 2 is banana and apricot. The result holds only id
                    // and name, so the listed "QTY" is left out even though its case differs from
                    // the column name.
                    DataTable page = all.Select_Mapping(db.DataProviderUse.GetIConvert(), conn, new List<string> { "QTY" }, new AscDescClass("name", AscDescEnum.desc), 2, 2, out count);
                    Assert.Equal("2 banana|5 apricot", Rows(page));
                    Assert.Equal(5, count);

                    // Page 1 of size 2 in ascending name order is apple and apricot. Only names
                    // come back, so "id,qty" also names columns to leave out.
                    page = all.Select_Mapping(db.DataProviderUse.GetIConvert(), conn, "id,qty", new AscDescClass("name", AscDescEnum.asc), 1, 2, out count);
                    Assert.Equal("apple|apricot", Rows(page));
                    Assert.Equal(5, count);
                }
            });
        }

        [Fact]
        public void GetRandomWordGivesLengthAndAlphabetOfEachKind()
        {
            // Each kind must give exactly 300 characters from its own alphabet. The mixed kind
            // must contain both digits and letters.
            Assert.Matches("^[0-9]{300}$", Random.GetRandomWord(300, RandomWordType.Num));
            Assert.Matches("^[A-Za-z]{300}$", Random.GetRandomWord(300, RandomWordType.WordNoNum));
            string mixed = Random.GetRandomWord(300, RandomWordType.WordAndNum);
            Assert.Matches("^[A-Za-z0-9]{300}$", mixed);
            Assert.True(mixed.Any(char.IsDigit) && mixed.Any(char.IsLetter));
        }
    }
}
