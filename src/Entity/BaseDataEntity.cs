/*
 * Holds rows of a database table in an in-memory DataTable and keeps a row cursor that decides
 * which row the reads, writes and database statements use. Subclasses supply the table name, the
 * primary keys and the column map, and must create dt with its columns, because every member uses
 * it without a null check. Rows come from items, from another object's same-named properties, or
 * from NewItem. The cursor then picks the row that Insert, Update, Delete and Select_Mapping turn
 * into a statement. In those statements a DBNull cell means "leave this column out". Enumeration,
 * the Move methods and the per-row readers all share currentRow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using System.Reflection;
using Common.Entity.Item;
using Common.Utilities;
using Common.DataAccess.ORMapping;

using System.Runtime.Serialization;
using Common.DataAccess.SplitHelp;

namespace Common.Entity
{
    /// <summary>
    /// 数据库对象存储基类(相当于数据集 DataSet 中的一个表(DataTable)。用于大范围的数据查询与修改等。
    /// 为什么要用这个类。因为用存储过程从数据库中取得多行数据[一行数据是一个结构，里面有字段等元素]，数据库中的数据变量与本地变量变量一一对应时。
    /// 只需调用 ProcEntityHelp.Invoke(Command) 方法，如果有多行返回数据，这数据可以当成一个数组来着待。用 foreach 遍历，这样减少了一行行手工填写变量的繁琐过程。
    /// 说明：MoveFirst,MoveLast,MoveNext是根据DataRow[]数组来进行内部控制的。
    /// 
    /// 备忘：由于在使用时总是报 无效的AttributeName 索引等问题。查了很久也没有找出原因。所以改为由生成的程序来实现。
    ///<example>
    /// public class DataT : BaseDataEntity
    /// {
    ///    private readonly static string[] myColumnNames = new string[] {"@F_EventID"};
    ///
    ///    public DataAppraiseT()
    ///    {
    ///        this.dt = new DataTable();
    ///        foreach (string colName in myColumnNames)
    ///        {
    ///            dt.Columns.Add(colName);
    ///        }
    ///        this.dt.TableName = "DataT";
    ///        this.currentRow = -1;
    ///    }
    ///
    ///    #region 内部属性处理器
    ///    /// 
    ///    /// @F_EventID 外键（活动未完成前该值一直为0)
    ///    /// 
    ///   public System.Nullable<int> EventID
    ///    {
    ///        get 
    ///       {
    ///           return base.GetValue<System.Nullable<int>>("EventID");
    ///        }
    ///        set 
    ///        {
    ///           base.SetValue<System.Nullable<int>>("EventID",value);
    ///       }
    ///    }
    ///    #endregion
    /// }
    /// </example>
    /// </summary>
    public abstract class BaseDataEntity : ICloneable, ISerializable, IEnumerable
    {
        /// <summary>
        /// Clear replaces this table with an empty copy of its schema. A table handed out earlier
        /// by ConvertDataTable therefore keeps the old rows.
        /// </summary>
        protected DataTable dt; //内含数据库表在程序内的简写
        /// <summary>
        /// -1 means no row is selected, and Insert, Update and Delete then do nothing. The readers
        /// IsNull and GetValueFromName need it to point at an existing row.
        /// </summary>
        protected Int32 currentRow = -1; //当前行

        #region 手工编写区
        /// <summary>
        /// [必须要实现的方法]不能修改可以新建一个或多个方法。
        /// 是继实体类的方法。返回的是建立数据库对应的类的类型名。数据存储在 dt 数据表中。
        /// </summary>        
        /// <returns></returns>
        public abstract String MyClassName();
        /// <summary>
        /// [必须要实现的方法]不能修改可以新建一个或多个方法。本地主键
        /// </summary>
        /// <returns></returns>
        public abstract ListDic<string, string> GetPrimaryKeys();
        /// <summary>
        /// 返回表含有的列表名与对允许空的约束映射集合
        /// </summary>
        /// <returns></returns>
        public abstract ListDic<string, string> GetTableColumns();

        /// <summary>
        /// 初始化数库表。例如 EntityEnum.WebPageDataT.InitMetaData(new WebPage());
        /// 以便实现为了方便DataBind而增加的接口
        ///</summary>
        ///<param name="item"></param>
        protected void InitMetaData(IItem item)
        {
            // Removes the rows but keeps the columns, then appends one row for the item. The
            // cursor ends on that new row.
            dt.Rows.Clear();
            AddMetaData(item);
        }
        /// <summary>
        /// 初始化数库表。例如 EntityEnum.WebPageDataT.InitMetaData(new WebPages());
        /// 以便实现为了方便DataBind而增加的接口
        /// </summary>
        /// <param name="items"></param>
        protected void InitMetaData(IItems items)
        {
            // After clearing, each item becomes a row and the cursor ends on the last one. With no
            // items, the cursor keeps its earlier value.
            dt.Rows.Clear();
            AddMetaData(items);
        }

        /// <summary>
        /// 初始化数库表。(目前有生成的程序(T4)中调用)
        /// 以便实现为了方便DataBind而增加的接口
        ///</summary>
        ///<param name="obj"></param>
        protected void InitMetaData(object obj)
        {
            // Clear removes all rows. One empty row is added and the cursor set to 0, so the
            // property setters called below act on that row.
            dt.Clear();
            dt.Rows.Add(dt.NewRow());
            currentRow = 0;
            PropertyInfo info, item;
            // Properties of the derived entity are matched by exact name to properties of obj, and
            // each match copies obj's value through the entity's setter. For example, if obj has
            // Name and Age and the entity has Name only, just Name is copied.
            PropertyInfo[] infoAry = this.GetType().GetProperties();
            for (int i = 0; i < infoAry.Length; i++)
            {
                info = infoAry[i];
                PropertyInfo[] propertyInfoAry = obj.GetType().GetProperties();
                for (int j = 0; j < propertyInfoAry.Length; j++)
                {
                    item = propertyInfoAry[j];
                    if (item.Name == info.Name)
                    {
                        info.SetValue(this, item.GetValue(obj, null), null);
                    }
               }
            }
            // Puts the cursor back to -1 after filling, so Insert, Update and Delete do nothing
            // until a row is chosen again. MoveNext or foreach then starts at row 0.
            currentRow = -1;

        }

        /// <summary>
        /// 设置对象的属性值(对象存储在数据库表行对应处)
        ///</summary>
        ///<param name="item"></param>
        protected void SetMetaData(IItem item, int row)
        {
            // Rewinds the item and walks it name by name. Names with no matching column are
            // skipped, so an item may carry extra values.
            item.Reset();
            while (item.MoveNext())
            {
                if (dt.Columns.Contains(item.CurrentName))
                {
                    // Writes through DefaultView, so row is a position in the view's order. With
                    // no filter or sort on the view, this equals the position in dt.Rows.
                    dt.DefaultView[row][item.CurrentName] = item.Current;
                }
            }
        }

        /// <summary>
        /// 设置对象的属性值(存储在数据库表当前行对应处)
        ///</summary>
        ///<param name="item"></param>
        protected void SetMetaData(IItem item)
        {
            // currentRow must point at an existing row here, so -1 cannot be used.
            SetMetaData(item, this.currentRow);
        }

        /// <summary>
        /// 将对象添加到表末
        /// </summary>
        /// <param name="item"></param>
        protected void AddMetaData(IItem item)
        {
            // Takes the index from the view count before the row is added, so with an unfiltered
            // view it equals the new row's index. For example, with 3 rows the cursor becomes 3
            // and the new row lands at index 3.
            this.currentRow = this.dt.DefaultView.Count;
            DataRow dr = dt.NewRow();
            dt.Rows.Add(dr);
            SetMetaData(item); 
        }

        /// <summary>
        /// 将对象添加到表末
        /// </summary>
        /// <param name="items"></param>
        protected void AddMetaData(IItems items)
        {
            // The collection is not reset first, so adding continues from wherever its cursor
            // stands. Each Current becomes a new row and moves the entity cursor onto it.
            while (items.MoveNext())
            {
                AddMetaData(items.Current);
            }
        }

        /// <summary>
        /// 插入数据表入库
        /// </summary>
        /// <param name="iconvert"></param>
        /// <param name="conn"></param>
        public void Insert(IConvert iconvert, IDbConnection conn)
        {
            // Only the current row is written. With no row selected, the call returns without
            // touching the database.
            if (currentRow != -1)
            {
                Mapping map = iconvert.GetNewMapping();
                ListDic<string, object> dic = new ListDic<string, object>();
                // Cells holding DBNull are left out of the name/value list. For example, columns
                // Id, Name and Age with Name null give an insert of Id and Age only.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (!(dt.Rows[currentRow][i] is DBNull))
                    {
                        dic.Add(dt.Columns[i].ColumnName, dt.Rows[currentRow][i]);
                    }
                }

                // MyClassName is passed to the mapping as the table name.
                map.Insert(dic, MyClassName());

                map.ExecuteNonQuery(conn);
            }
        }

        /// <summary>
        /// 更新数据表入库
        /// </summary>
        /// <param name="iconvert"></param>
        /// <param name="conn"></param>
        public void Update(IConvert iconvert, IDbConnection conn)
        {
            // A statement is built only when a row is selected and at least one primary key is
            // declared; otherwise nothing is executed.
            if (currentRow != -1)
            {
                Mapping map = iconvert.GetNewMapping();
                ListDic<string,string> primaryAttributes = GetPrimaryKeys();
                if (primaryAttributes.Count > 0)
                {
                    // The SET list takes every non-null cell except the primary key columns, so
                    // key values are never changed and null cells are never written.
                    ListDic<string, object> dic = new ListDic<string, object>();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (!(dt.Rows[currentRow][i] is DBNull))
                        {
                            if (!primaryAttributes.ContainsKey(dt.Columns[i].ColumnName))
                            {
                                dic.Add(dt.Columns[i].ColumnName, dt.Rows[currentRow][i]);
                            }
                        }
                    }
                    map.Update(dic, MyClassName());

                    // The WHERE part compares each primary key with the current row's value. The
                    // loop adds every key but the last, each followed by " and ", and the last key
                    // is added after the loop, so no trailing and remains. For example, keys A and
                    // B give "where A = .. and B = ..".
                    map.AddSql(" where ");
                    int j;
                    for (j = 0; j < primaryAttributes.Count - 1; j++)
                    {
                        map.AddSql("key_" + primaryAttributes.IndexOfKey(j) + "_end", primaryAttributes.IndexOfKey(j), OperType.Equals, dt.Rows[currentRow][primaryAttributes.IndexOfKey(j)]);
                        map.AddSql(" and ");
                    }
                    // Here j equals Count - 1. With a single key the loop body never runs, and
                    // this line adds the only condition.
                    map.AddSql(primaryAttributes.IndexOfKey(j), primaryAttributes.IndexOfKey(j), OperType.Equals, dt.Rows[currentRow][primaryAttributes.IndexOfKey(j)]);
 
                    map.ExecuteNonQuery(conn);
                }
            }
        }

        /// <summary>
        /// 删除数据表入库
        /// </summary>
        /// <param name="iconvert"></param>
        /// <param name="conn"></param>
        public void Delete(IConvert iconvert, IDbConnection conn)
        {
            // Removes the database row whose primary key values equal the current row's. With no
            // row selected or no keys declared, nothing is executed.
            if (currentRow != -1)
            {
                Mapping map = iconvert.GetNewMapping();
                ListDic<string,string> primaryAttributes = GetPrimaryKeys();
                if (primaryAttributes.Count > 0)
                {
                    map.Delete(MyClassName());
                    map.AddSql(" where ");
                    int i;
                    // Builds the same key condition as Update: keys joined with and, with the last
                    // one added after the loop.
                    for (i = 0; i < primaryAttributes.Count - 1; i++)
                    {
                        map.AddSql("key_" + primaryAttributes.IndexOfKey(i) + "_end", primaryAttributes.IndexOfKey(i), OperType.Equals, dt.Rows[currentRow][primaryAttributes.IndexOfKey(i)]);
                        map.AddSql(" and ");
                    }
                    map.AddSql(primaryAttributes.IndexOfKey(i), primaryAttributes.IndexOfKey(i), OperType.Equals, dt.Rows[currentRow][primaryAttributes.IndexOfKey(i)]);
                    map.ExecuteNonQuery(conn);
                }
            }
        }

        /// <summary>
        /// 查询表数据。
        /// </summary>
        /// <param name="iconvert"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public DataTable Select_Mapping(IConvert iconvert, IDbConnection conn)
        {
            // Works as query by example. Every column is selected, and each non-null cell of the
            // current row becomes an equality condition.
            DataTable dtTable = null;
            // On an empty table, an all-null row is added and selected. The filter is then only
            // 1=1, so every table row is returned.
            if (this.Count() == 0)
            {
                NewItem();
            }

            //建立 Where 子语句
            if (currentRow != -1)
            {
                Mapping map = iconvert.GetNewMapping();
                List<string> columnList = new List<string>();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    columnList.Add(dt.Columns[i].ColumnName);
                }
                List<string> tableNameList = new List<string>();
                tableNameList.Add(MyClassName());
                map.Select(columnList, tableNameList);

                // 1=1 lets every real condition be appended as " and ..." without treating the
                // first one differently.
                map.AddSql(" where 1=1 ");

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (!(dt.Rows[currentRow][i] is DBNull))
                    {
                        map.AddSql(" and ");
                        map.AddSql(dt.Columns[i].ColumnName, dt.Columns[i].ColumnName, OperType.Equals, dt.Rows[currentRow][i]);
                    }
                }
                
                dtTable = map.ExecuteDataTable(conn);
            }
            return dtTable;
        }

        /// <summary>
        /// 查询表数据。（带排序和页范围处理，返回页总数）
        /// </summary>
        /// <param name="iconvert"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public DataTable Select_Mapping(IConvert iconvert, IDbConnection conn,List<string> exceptFields, AscDescClass ascDesc, int currentPage, int pageSize, out int count)
        {
            // Paged variant of the query by example. Excluded fields are dropped from the select
            // list by case-insensitive name, and the filter is passed as parameterized where text
            // plus a name/value list.
            DataTable dtTable = null;
            int i;
            if (this.Count() == 0)
            {
                NewItem();
            }
            if (currentRow != -1)
            {
                //参数大小写统一 
                if (exceptFields != null)
                {
                    for (i = 0; i < exceptFields.Count; i++)
                    {
                        // Lower-cases the caller's list in place, so the caller sees the change.
                        // Column names are lower-cased too when compared below.
                        exceptFields[i] = exceptFields[i].ToLower();
                    }
                }

                Mapping map = iconvert.GetNewMapping();
                List<string> columnList = new List<string>();
                for (i = 0; i < dt.Columns.Count; i++)
                {
                    if (exceptFields == null) //如果为空。根据内部的数据结构
                    {
                        columnList.Add(dt.Columns[i].ColumnName);
                    }
                    else if (!exceptFields.Contains(dt.Columns[i].ColumnName.ToLower())) //如果不为空，根据外界排除的数组，排除掉该字段
                    {
                        columnList.Add(dt.Columns[i].ColumnName);
                    }
                }
                List<string> tableNameList = new List<string>();
                tableNameList.Add(MyClassName());

                //根据表结构内数据的记录值生成语句
                ListDic<string, object> operParamList = new ListDic<string, object>();
                StringBuilder whereClause = new StringBuilder();
                whereClause.Append(" 1=1 ");
                for (i = 0; i < dt.Columns.Count; i++)
                {
                    if (!(dt.Rows[currentRow][i] is DBNull))
                    {
                        // Each non-null cell adds " and Col=@Col" and a parameter named after the
                        // column. For example, Name='a' with Age null gives " 1=1  and Name=@Name"
                        // with one parameter, Name.
                        whereClause.Append(string.Format(" and {0}=@{0}", dt.Columns[i].ColumnName));
                        operParamList.Add(dt.Columns[i].ColumnName, dt.Rows[currentRow][i]);
                    }
                }
                // Paging, ordering and the total count are handled by map.Select, which also sets
                // count.
                dtTable = map.Select(tableNameList, columnList, whereClause.ToString(), operParamList, ascDesc, currentPage, pageSize, out count, conn);
            }
            else
            {
                // An out parameter must be assigned on every path. With no row selected, count is
                // 0 and null is returned.
                count = 0;
            }

            return dtTable;
        }

        /// <summary>
        /// 查询表数据。
        /// </summary>
        /// <param name="iconvert"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public DataTable Select_Mapping(IConvert iconvert, IDbConnection conn, string exceptFields, AscDescClass ascDesc, int currentPage, int pageSize, out int count)
        {
            // Splits a comma-separated list of excluded fields. Spaces are kept, so names must be
            // written without spaces around the commas to match a column.
            string[] ary = exceptFields.Split(',');
            List<string> list = new List<string>();
            for (int i = 0; i < ary.Length; i++)
            {
                list.Add(ary[i]);
            }
            return Select_Mapping(iconvert, conn,list, ascDesc, currentPage, pageSize, out count);
        }

        #endregion

        /// <summary>
        /// 转换为数据表。将与该实体对象有关的数据库表以DataTable的方式取出。
        /// 注：取出的是内部数据表本身，不是副本
        /// </summary>
        /// <returns></returns>
        public DataTable ConvertDataTable()
        {
            return dt;
        }

        /// <summary>
        /// 返回复制的数据表。返回被复制的 dt数据表副本。将与该实体对象有关的数据库表以DataTable的方式取出。
        /// </summary>
        /// <returns></returns>
        public DataTable CopyToDataTable()
        {
            return dt.Copy();
        }
        /// <summary>
        /// 获取数据库表的行数。
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            return dt.Rows.Count;
        }
        /// <summary>
        /// 返回数据实体类表的列数
        /// </summary>
        /// <returns></returns>
        public int FieldCount()
        {
            return dt.Columns.Count;
        }
        /// <summary>
        /// 提取当前行
        /// </summary>
        public int GetCurrentRow()
        {
            return currentRow;
        }
        /// <summary>
        /// 设置当前行
        /// </summary>
        /// <param name="index"></param>
        public void SetCurrentRow(int index)
        {
            currentRow = index;
        }
        /// <summary>
        /// 跳到最后一行
        /// </summary>
        public void MoveLast()
        {
            // On an empty table this sets the cursor to -1.
            currentRow = this.Count() - 1;
        }
        /// <summary>
        /// 跳到第一行
        /// </summary>
        public void MoveFirst()
        {
            // Checks the view count so that an empty table leaves the cursor at -1 rather than 0.
            if (dt.DefaultView.Count > 0)
            {
                currentRow = 0;
            }
            else
            {
                currentRow = -1;
            }
        }
        /// <summary>
        /// 跳入到下一行(相当于DataReader.Read())
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // Advances first and tests second, so a cursor at -1 lands on row 0 on the first call.
            // After a false result, the cursor sits one past the last row.
            currentRow++;
            return currentRow < dt.DefaultView.Count;
        }
        /// <summary>
        /// 重置为-1
        /// </summary>
        public void Reset()
        {
            this.currentRow = -1;
        }
        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            // DataTable.Clone copies columns and constraints but no rows. Assigning it replaces dt
            // instead of emptying the old table.
            dt = dt.Clone();
            this.currentRow = -1;
        }
        /// <summary>
        /// 判断是否是最后一行
        /// </summary>
        /// <returns></returns>
        public bool IsLast()
        {
            // On an empty table this returns true while the cursor is -1.
            return currentRow == this.Count() - 1;
        }
        /// <summary>
        /// 判断是否是第一行
        /// </summary>
        /// <returns></returns>
        public bool IsFirst()
        {
            return currentRow == 0;
        }
        /// <summary>
        /// 删除当前行
        /// </summary>
        public void RemoveCurrent()
        {
            // Does nothing when the cursor is -1 or past the end. The cursor is not moved, so
            // afterwards it points at the row that followed, or past the end if the last row was
            // removed.
            RemoveAt(this.currentRow);
        }
        /// <summary>
        /// 删除指定行
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            if (index > -1 && index < dt.Rows.Count)
            {
                dt.Rows.RemoveAt(index);
            }
        }
        /// <summary>
        /// 判断当前行是否有值存在
        /// </summary>
        /// <param name="attrName"></param>
        /// <returns></returns>
        public bool IsNull(string attrName)
        {
            // Reads through DefaultView at the cursor. attrName must be an existing column.
            return dt.DefaultView[currentRow][attrName] is DBNull;
        }

        /// <summary>
        /// 查询数据表
        /// </summary>
        /// <param name="filterexpression"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        public DataTable SelectTable(string filterexpression, string sort)
        {
            // DataTable.Select applies the filter and sort. Clone gives an empty table with the
            // same schema, and each match's values are copied in, so the result does not share
            // rows with dt.
            DataRow[] rows = dt.Select(filterexpression, sort);
            DataTable dtable = dt.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                dtable.Rows.Add(rows[i].ItemArray);
            }
            return dtable;
        }

        /// <summary>
        /// 通过名称获得数据表列的值
        /// </summary>
        /// <param name="attrName"></param>
        /// <returns></returns>
        public object GetValueFromName(string attrName)
        {
            return dt.DefaultView[currentRow][attrName];
        }

        /// <summary>
        /// 表复制
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return MyClone();
        }

        /// <summary>
        /// Subclasses produce the copy; Clone only forwards to this method.
        /// </summary>
        protected abstract Object MyClone();
        /// <summary>
        /// 数据表结构:新建一行，数据行指针移到行末
        /// </summary>
        public void NewItem()
        {
            // An array of nulls is added as the row's values. Null entries take the column
            // default, which is DBNull unless a default is set.
            Object[] objAry = new Object[this.dt.Columns.Count];
            dt.Rows.Add(objAry);
            // The new row is last in dt.Rows, so the cursor now points at it.
            currentRow = dt.Rows.Count - 1;
        }

        #region 序列化
        /// <summary>
        /// Stores the table and the cursor under the names dt and currentRow.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("dt", dt);
            info.AddValue("currentRow", currentRow);
        }
        #endregion

        #region IEnumerable 成员
        /// <summary>
        /// 枚举出表所有的行返回一个迭代器 操作如下,而所有的数据都是从数据库中取出的。没执行Fill方法表中是没有数据的:
        /// 例子如下:
        /// foreach (WebBackStageRoleRightsDataT.DataRow row in roleT)
        /// {
        ///     //操作
        /// }
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // Each step moves the cursor to the row before yielding it, so readers such as
            // GetValueFromName see that row inside the foreach body. After a full loop, the cursor
            // stays on the last row.
            for (int i = 0; i < this.dt.Rows.Count; i++)
            {
                currentRow = i;
                yield return this.dt.Rows[i];
            }
        }
        #endregion
    }
}
