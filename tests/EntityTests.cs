/*
 * Exercises BaseDataEntity through UserT, a two-column table entity, and BaseProcEntity through
 * UserProc. The tests cover filling the table from an object, a single row or a whole table, and
 * moving and reading the row cursor. They also cover selecting, copying, removing and clearing
 * rows, copying the current row into a procedure entity, and caching a built entity per key with
 * DataEntityHelp. Source supplies the same three rows to most tests, but its columns differ in
 * order and number from UserT's, so each fill has to match columns by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Common.Entity;
using Common.Entity.Item;
using Common.Utilities;
using Xunit;

namespace Common.Tests
{
    /// <summary>A table entity in the shape BaseDataEntity's class comment shows.</summary>
    public class UserT : BaseDataEntity
    {
        public UserT()
        {
            // The entity's rows live in dt and are read through its DefaultView; a currentRow of
            // -1 means no row is selected yet.
            dt = new DataTable("UserT");
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            currentRow = -1;
        }

        public int? Id
        {
            get { object v = GetValueFromName("Id"); return v is DBNull ? null : (int?)v; }
            // Writes into the view row at currentRow, so a row must be selected first. A null is
            // stored as DBNull, and the getter turns DBNull back into null.
            set { dt.DefaultView[currentRow]["Id"] = (object)value ?? DBNull.Value; }
        }

        public string Name
        {
            get { object v = GetValueFromName("Name"); return v is DBNull ? null : (string)v; }
            set { dt.DefaultView[currentRow]["Name"] = (object)value ?? DBNull.Value; }
        }

        public void Init(object o) => InitMetaData(o);
        public void Init(IItem item) => InitMetaData(item);
        public void Init(IItems items) => InitMetaData(items);
        public override string MyClassName() => "UserT";
        public override ListDic<string, string> GetPrimaryKeys() => new ListDic<string, string>();
        public override ListDic<string, string> GetTableColumns() => new ListDic<string, string>();
        protected override object MyClone() => MemberwiseClone();
    }

    public class UserProc : BaseProcEntity
    {
        /// <summary>
        /// These defaults show whether InitAttribute wrote anything, since they survive when the
        /// source entity has no rows.
        /// </summary>
        public int Id { get; set; } = -5;
        public string Name { get; set; } = "unset";
        public override string GetProcName() => "p_User";
        public override object[] GetObjects() => new object[] { Id, Name };
    }

    public class EntityTests
    {
        private static DataTable Source()
        {
            DataTable src = new DataTable();
            src.Columns.Add("Extra", typeof(string));
            src.Columns.Add("Name", typeof(string));
            src.Columns.Add("Id", typeof(int));
            src.Rows.Add("x", "ann", 1);
            src.Rows.Add("y", "bob", 2);
            src.Rows.Add("z", "cy", 3);
            return src;
        }

        [Fact]
        public void InitMetaDataFillsFromObjectItemAndItems()
        {
            var user = new UserT();
            // Filling from an object adds one row but leaves the cursor at -1. The row fill and
            // the table fill below end on their last row instead: index 0 for one row, index 2 for
            // three.
            user.Init(new { Id = 9, Name = "obj", Other = 1 });
            Assert.Equal(1, user.Count());
            Assert.Equal(-1, user.GetCurrentRow());
            user.MoveFirst();
            Assert.Equal("9 obj", user.Id + " " + user.Name);

            user.Init(new DataRowIItem(Source().Rows[1]));
            // Each fill replaces the previous rows, so the count is 1 here and 3 after the table
            // fill, not a running total.
            Assert.Equal(1, user.Count());
            Assert.Equal("0: 2 bob", user.GetCurrentRow() + ": " + user.Id + " " + user.Name);

            user.Init(new DataTableIItems(Source()));
            Assert.Equal(3, user.Count());
            Assert.Equal("2: 3 cy", user.GetCurrentRow() + ": " + user.Id + " " + user.Name);
        }

        [Fact]
        public void CursorSelectCopyAndEnumerationWorkOnTheRows()
        {
            var user = new UserT();
            user.Init(new DataTableIItems(Source()));
            user.MoveFirst();
            Assert.True(user.IsFirst());
            Assert.True(user.MoveNext());
            Assert.Equal("bob", user.Name);
            user.MoveLast();
            Assert.True(user.IsLast());
            Assert.False(user.MoveNext());

            var names = new List<string>();
            // Enumeration moves the entity's cursor along with each row, so the Name property
            // matches the row yielded. The loop leaves the cursor on the last row, index 2.
            foreach (DataRow row in user) names.Add(user.Name + "=" + row["Name"]);
            Assert.Equal(new[] { "ann=ann", "bob=bob", "cy=cy" }, names);
            Assert.Equal(2, user.GetCurrentRow());

            DataTable selected = user.SelectTable("Id > 1", "Id DESC");
            Assert.Equal(new[] { "cy", "bob" }, selected.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
            // Changing the selected table and the copy must not reach the entity; the names read
            // back below prove the original rows are untouched.
            selected.Rows[0]["Name"] = "changed";
            DataTable copy = user.CopyToDataTable();
            copy.Rows[0]["Name"] = "changed";
            Assert.Equal("ann,bob,cy", string.Join(",", user.ConvertDataTable().Rows.Cast<DataRow>().Select(r => r["Name"])));

            // The out-of-range indexes -1 and 3 change nothing; only index 1, bob, is removed.
            user.RemoveAt(-1);
            user.RemoveAt(3);
            user.RemoveAt(1);
            Assert.Equal("ann,cy", string.Join(",", user.ConvertDataTable().Rows.Cast<DataRow>().Select(r => r["Name"])));

            DataTable before = user.ConvertDataTable();
            user.Clear();
            Assert.Equal(0, user.Count());
            Assert.Equal(-1, user.GetCurrentRow());
            // The table taken before Clear keeps its 2 rows, so ConvertDataTable hands back a
            // separate table. MoveFirst on the empty entity leaves the cursor at -1.
            Assert.Equal(2, before.Rows.Count);
            user.MoveFirst();
            Assert.Equal(-1, user.GetCurrentRow());
        }

        [Fact]
        public void InitAttributeCopiesTheCurrentRowIntoAProcEntity()
        {
            var user = new UserT();
            var proc = new UserProc();
            proc.InitAttribute(user);
            Assert.Equal("-5 unset", proc.Id + " " + proc.Name);

            user.Init(new DataTableIItems(Source()));
            user.Reset();
            // After Reset the first row is copied, id 1 and ann; with the cursor set to 2, the
            // third row is copied.
            proc.InitAttribute(user);
            Assert.Equal("1 ann", proc.Id + " " + proc.Name);
            user.SetCurrentRow(2);
            proc.InitAttribute(user);
            Assert.Equal("3 cy", proc.Id + " " + proc.Name);
        }

        [Fact]
        public void GetDataCachesTheEntityAndResetsItOnEachHit()
        {
            WebDomain.Run(() =>
            {
                try
                {
                    // A current HttpContext is set before GetData runs and is cleared in the
                    // finally block, so it does not carry over to later code on this thread.
                    HttpContext.Current = new HttpContext(new TestWorkerRequest("GET", "", null, null));
                    string key = "users-" + Guid.NewGuid();
                    int built = 0;
                    DataEntityHelp<UserT>.delegateHandler build = () =>
                    {
                        built++;
                        var u = new UserT();
                        u.Init(new DataTableIItems(Source()));
                        return u;
                    };
                    UserT first = DataEntityHelp<UserT>.GetData(key, 60, build);
                    // The first call runs build, so built becomes 1, and returns the entity with
                    // its cursor still on row 2. The second call returns that same object without
                    // building again, and its cursor has been reset to -1.
                    Assert.Equal(2, first.GetCurrentRow());
                    UserT second = DataEntityHelp<UserT>.GetData(key, 60, build);
                    Assert.Same(first, second);
                    Assert.Equal(1, built);
                    Assert.Equal(-1, second.GetCurrentRow());
                }
                finally
                {
                    HttpContext.Current = null;
                }
            });
        }
    }
}
