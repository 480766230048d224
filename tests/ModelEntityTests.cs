/*
 * Checks that ModelEntityHelp and ModelEntityCollectionHelp build Person lists from a DataTable
 * and from a data reader. Properties marked with ModelEntity are filled from columns of the same
 * name, and values are converted to the property types. The second row's nulls, the absent column
 * and the unmarked property must all leave their defaults in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Common.Entity;
using Xunit;

namespace Common.Tests
{
    public class ModelEntityTests
    {
        public class Person : BaseModelEntity
        {
            /// <summary>
            /// The id column holds long values and age holds the string "42", so both are
            /// converted, to int and to int? respectively.
            /// </summary>
            [ModelEntity("id")] public int Id { get; set; }
            [ModelEntity("age")] public int? Age { get; set; } = 7;
            [ModelEntity("name")] public string Name { get; set; } = "none";
            [ModelEntity("born")] public DateTime Born { get; set; }
            /// <summary>
            /// The table has no "missing" column, so this keeps its default.
            /// </summary>
            [ModelEntity("missing")] public string Missing { get; set; } = "kept";
            /// <summary>
            /// Unmarked, so the table's Note column is not copied into it.
            /// </summary>
            public string Note { get; set; } = "untouched";
        }

        private static DataTable People()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(long));
            dt.Columns.Add("age", typeof(string));
            dt.Columns.Add("name", typeof(string));
            dt.Columns.Add("born", typeof(DateTime));
            dt.Columns.Add("Note", typeof(string));
            dt.Rows.Add(1L, "42", "Ann", new DateTime(1980, 5, 6), "row note");
            // The second row has DBNull for age and name.
            dt.Rows.Add(2L, DBNull.Value, DBNull.Value, new DateTime(1990, 1, 2), "row note");
            return dt;
        }

        [Fact]
        public void ListsFromTableAndReaderFillMarkedPropertiesInRowOrder()
        {
            DataTable dt = People();
            // All four routes, table and reader through each helper, must give the same two people
            // in row order.
            var lists = new List<IList<Person>>
            {
                ModelEntityHelp<Person>.Get_IList(dt),
                ModelEntityHelp<Person>.Get_IList(dt.CreateDataReader()),
                ModelEntityCollectionHelp<Person, List<Person>>.Get_Collection(dt),
                ModelEntityCollectionHelp<Person, List<Person>>.Get_Collection(dt.CreateDataReader()),
            };
            foreach (IList<Person> list in lists)
            {
                Assert.Equal(2, list.Count);
                Person ann = list[0], second = list[1];
                Assert.Equal(1, ann.Id);
                Assert.Equal(42, ann.Age);
                Assert.Equal("Ann", ann.Name);
                Assert.Equal(new DateTime(1980, 5, 6), ann.Born);
                Assert.Equal(2, second.Id);
                Assert.Equal(new DateTime(1990, 1, 2), second.Born);
                // DBNull, a column the table lacks, and an unmarked property leave the values as they were.
                Assert.Equal(7, second.Age);
                Assert.Equal("none", second.Name);
                Assert.Equal("kept", ann.Missing);
                Assert.Equal("untouched", ann.Note);
            }
        }
    }
}
