namespace Common.StrHelp {
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text;

/// <summary>
///gbpinyin 的摘要说明
/// </summary>
public partial class GBpinyin
{
	public GBpinyin()
	{
		
	}
	/// <summary>
	/// StringDictionary keys are case-insensitive.
	/// </summary>
	private static StringDictionary sl=new StringDictionary();
}
}

namespace Common.Entity {

    using System;
    using System.Data;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 集合
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ModelEntityCollectionHelp<T, L> where T : BaseModelEntity, new () where L : IList<T>, new () {
        /// <summary>
        /// 从一个数据表中获得一个泛型集合（String只能setToXXX由于.net框架本身就可以setToString,故不需要定义，应为值类型的值是本身）
        /// </summary>
        /// <returns></returns>
        public static L Get_Collection(DataTable dt) {
            L list = new L();
            // Row order is kept, and an empty table gives an empty list. A new T is made per row
            // so entries share no state.
            for (int i = 0; i < dt.Rows.Count; i++) {
                T setValue = new T();
                setValue.SetFromDataRow(dt.Rows[i]);
                list.Add(setValue);
            }
            return list;
        }

        /// <summary>
        /// 从一个迭代器读取,注意这种迭代器读取后将断开连接
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static L Get_Collection(IDataReader reader) {
            L list = new L();
            // Reads until the reader is exhausted but never closes it; closing is left to the
            // caller. The list keeps reader order.
            while (reader.Read()) {
                T setValue = new T();
                setValue.SetFromIDataReader(reader);
                list.Add(setValue);
            }
            return list;
        }
    }
}

namespace Common.Entity.Item {
using System;

/// <summary>
///IItems 的摘要说明
/// </summary>
public class DataTableIItems: IItems
{
	/// <summary>
    /// 数据表
	/// </summary>
	protected System.Data.DataTable dt;
    /// <summary>
    /// 当前的索引值
    /// </summary>
	protected int currentCol=-1;
    /// <summary>
    /// 备注
    /// </summary>
    /// <param name="dt">dt</param>
    public DataTableIItems(System.Data.DataTable dt)
	{
        this.dt = dt;
	}

    /// <summary>
    /// 迭代器的动态实现
    /// </summary>
    public IItem Current
    {
        get
        {
            // A new wrapper is built on every read of Current.
            return new DataRowIItem(dt.Rows[currentCol]);
        }
    }

    /// <summary>
    /// 移到下一
    /// </summary>
    /// <returns></returns>
    public bool MoveNext()
    {
        // Starts from -1, so the first MoveNext moves to row 0. Reading Current before that
        // indexes row -1 and throws.
        currentCol++;
        return currentCol < dt.DefaultView.Count;
    }
}

}

namespace Common.Utilities {
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

[Serializable]
public class ListDic<TKey, TValue> : IDictionary<TKey, TValue> {

    /// <summary>
    /// Invariant: listKey[i] and listValue[i] are one entry, and dic holds the same pairs. Every
    /// mutation must touch all three, or the index-based getters drift apart.
    /// </summary>
    private List<TKey> listKey;                 //定义一个装键数据的列表
    private List<TValue> listValue;             //定义一个装值数据的列表
    private Dictionary<TKey, TValue> dic;        //定义一个字典

    /// <summary>
    /// 按索引取键
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public TKey IndexOfKey(int i) {
        return listKey [i];
    }

    /// <summary>
    /// 按索引取值
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public TValue IndexOfValue(int i) {
        return listValue [i];
    }

    /// <summary>
    /// 按索引取键值对
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public KeyValuePair<TKey, TValue> IndexOfKeyValue(int i) {
        return new KeyValuePair<TKey, TValue>(listKey [i], listValue [i]);
    }

    /// <summary>
    /// 定义Dictionary
    /// </summary>
    public ListDic() {
        listKey = new List<TKey>();
        listValue = new List<TValue>();
        dic = new Dictionary<TKey, TValue>();
    }


    /// <summary>
    /// 添加一个键值对
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void Add(TKey key, TValue value) {
        // A key already present is ignored without error, so the first value and position stay.
        if (!dic.ContainsKey(key)) {
            dic.Add(key, value);
            listKey.Add(key);
            listValue.Add(value);
        }
    }

    /// <summary>
    /// 是否包含此key值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool ContainsKey(TKey key) {

        return dic.ContainsKey(key);
    }


    /// <summary>
    /// 获取所有键的集合
    /// </summary>
    public ICollection<TKey> Keys {
        // Returns the internal list itself, so changing it from outside breaks the three-way sync.
        get { return listKey; }
    }

    /// <summary>
    /// 移除Dictionary中的一个键值对
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool Remove(TKey key) {
        // A linear search; the index is needed to remove the matching slot from both lists.
        int index = listKey.IndexOf(key);
        if (index >= 0) {
            listKey.RemoveAt(index);
            listValue.RemoveAt(index);
            dic.Remove(key);
            return true;
        } else { return false; }

    }

    /// <summary>
    /// 当前Key所对应的值
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool TryGetValue(TKey key, out TValue value) {

        return (dic.TryGetValue(key, out value));
    }

    /// <summary>
    /// 获取所有值的集合
    /// </summary>
    public ICollection<TValue> Values {
        get { return listValue; }
    }

    /// <summary>
    /// 当前索引处的值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public TValue this [TKey key] {
        get { return dic [key]; }
        set {
            if (dic.ContainsKey(key)) {
                dic [key] = value;
                // The value is replaced at its existing index, so the insertion order is kept.
                listValue [listKey.IndexOf(key)] = value;
            } else {
                Add(key, value);
            }
        }
    }

    /// <summary>
    /// add
    /// </summary>
    /// <param name="item"></param>
    public void Add(KeyValuePair<TKey, TValue> item) {
        // Dictionary.Add runs first, so a duplicate key throws before either list changes. Unlike
        // Add(key, value), this overload does not skip duplicates silently.
        dic.Add(item.Key, item.Value);
        listKey.Add(item.Key);
        listValue.Add(item.Value);
    }

    /// <summary>
    /// 清空
    /// </summary>
    public void Clear() {
        dic.Clear();
        listKey.Clear();
        listValue.Clear();
    }

    /// <summary>
    /// 是否包含
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Contains(KeyValuePair<TKey, TValue> item) {

        if (dic.ContainsKey(item.Key)) {
            return EqualityComparer<TValue>.Default.Equals(item.Value, dic [item.Key]);
        } else { return false; }
    }

    /// <summary>
    /// copy
    /// </summary>
    /// <param name="array"></param>
    /// <param name="arrayIndex"></param>
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
        // No bounds check: array must have Count free slots from arrayIndex, or an
        // IndexOutOfRangeException is thrown partway through.
        for (int i = 0; i < listKey.Count; i++) {
            array [arrayIndex + i] = new KeyValuePair<TKey, TValue>(listKey [i], listValue [i]);
        }

    }

    /// <summary>
    /// count
    /// </summary>
    public int Count {
        get { return listKey.Count; }
    }

    /// <summary>
    /// 是否允许插入
    /// </summary>
    public bool IsReadOnly {
        get { return false; }
    }

    /// <summary>
    /// remove
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Remove(KeyValuePair<TKey, TValue> item) {
        return Remove(item.Key);
    }

    /// <summary>
    /// 取得枚举
    /// </summary>
    /// <returns></returns>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
        // Yields in insertion order by reading the lists at each step.
        for (int i = 0; i < listKey.Count; i++) {
            yield return new KeyValuePair<TKey, TValue>(listKey [i], listValue [i]);
        }
    }


    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
}

namespace Common.Resources {
internal class Help {
    /// <summary>
    /// 日期控件背景图
    /// </summary>
    public const string Img_calendarDrop = "Common.Resources.Image.calendarDrop.gif";
    /// <summary>
    /// These must equal the embedded resource names exactly; renaming the file or its folder
    /// changes the name.
    /// </summary>
    public const string Img_calendarDrop1 = "Common.Resources.Image.calendarDrop1.gif";

    /// <summary>
    /// 日期控件js源码
    /// </summary>
    public const string Js_calendar = "Common.Resources.Js.calendar.js";

    /// <summary>
    /// 作废
    /// </summary>
    public const string Htm_UploadProgressBar = "Common.Resources.Htm.UploadProgressBar.htm";
}
}

namespace Common.DataAccess.SplitHelp {
using System;
using System.Collections.Generic;
using System.Text;
using Common.Utilities;

    /// <summary>
    /// 排序状态枚举，公用的，可以方便的处理排序的组包
    /// </summary>
    public class AscDescClass {

        private string GetAscDesEnumString(AscDescEnum ascDescEnum) {
            // Every value other than asc maps to "desc".
            if (ascDescEnum == AscDescEnum.asc) return "asc";
            else return "desc";
        }

        /// <summary>
        /// This and GetFieldAscDesc return parallel arrays in insertion order, index i of one
        /// matching index i of the other.
        /// </summary>
        internal string[] GetFieldSorts() {
            string[] returnStrings = new string[_Dic.Count];
            for (int i = 0; i < _Dic.Count; i++) {
                returnStrings [i] = _Dic.IndexOfKey(i);
            }
            return returnStrings;
        }

        internal string[] GetFieldAscDesc() {
            string[] returnStrings = new string[_Dic.Count];
            for (int i = 0; i < _Dic.Count; i++) {
                returnStrings [i] = GetAscDesEnumString(_Dic.IndexOfValue(i));
            }
            return returnStrings;
        }

        private Common.Utilities.ListDic<string, AscDescEnum> _Dic = new Common.Utilities.ListDic<string, AscDescEnum>();

        /// <summary>
        /// 不带参数的构造函数
        /// </summary>
        public AscDescClass() { }

        /// <summary>
        /// 带参数的构造函数用于创建并添加第一个排序属性
        /// </summary>
        /// <param name="fieldSort">排序字段</param>
        /// <param name="ascDesc">降序或者升序 AscDescEnum.asc 或者 AscDescEnum.desc</param>
        public AscDescClass(string fieldSort, AscDescEnum ascDesc) {
            _Dic.Add(fieldSort, ascDesc);
        }

        /// <summary>
        /// 添加一个额外的排序属性
        /// </summary>
        /// <param name="fieldSort">排序字段</param>
        /// <param name="ascDesc">降序或者升序 AscDescEnum.asc 或者 AscDescEnum.desc</param>
        public void Add(string fieldSort, AscDescEnum ascDesc) {
            // Adding a field that is already present is ignored, and its first direction stays.
            _Dic.Add(fieldSort, ascDesc);
        }

        /// <summary>
        /// 移除排序属性
        /// </summary>
        /// <param name="fieldSort">排序字段</param>
        public void Remove(string fieldSort) {
            if (_Dic.ContainsKey(fieldSort)) {
                _Dic.Remove(fieldSort);
            }
        }

        /// <summary>
        /// 清除所有排序属性
        /// </summary>
        public void Clear() {
            _Dic.Clear();
        }

        /// <summary>
        /// 获取组合成功的排序字符串
        /// </summary>
        /// <returns>返回例如 :" userID desc ,StartDate desc " 的字符串</returns>
        public string GetAscDesString() {
            // An empty sort list gives an empty string. Otherwise fields are joined by commas
            // without a trailing one, e.g. "userID desc,StartDate asc".
            if (_Dic.Count == 0) {
                return "";
            } else {
                StringBuilder sb = new StringBuilder("");
                for (int i = 0; i < _Dic.Count; i++) {
                    sb.Append(_Dic.IndexOfKey(i));
                    sb.Append(" ");
                    sb.Append(GetAscDesEnumString(_Dic.IndexOfValue(i)));
                    if (i < _Dic.Count - 1) {
                        sb.Append(",");
                    }
                }
                return sb.ToString();
            }
        }
    }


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

            // Keeps the last pageSize rows by sorting descending under TOP, then sorts them back
            // ascending.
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

            // The caller's sql must already be cut to the first currentPage * pageSize rows, as
            // GetFinalSqlDistinct does with TOP. The reversed TOP then takes the last pageSize of
            // those, and the outer ORDER BY restores the requested order. For example, size 10,
            // count 25, page 3 gives 30, then 10 - 30 + 25 = 5, so the last page holds 5 rows.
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

            // Same last-page arithmetic as the single-field overload: currentPage * pageSize
            // counts the rows through this page, so page 1 is the first page.
            int thisPageTopNum = currentPage * pageSize;
            if (count - thisPageTopNum < 0) {
                thisPageTopNum = pageSize - thisPageTopNum + count;
                pageSize = (pageSize - thisPageTopNum < 0) ? pageSize : thisPageTopNum;
            }

            #region 最内层升降序程序

            // The inner order is the inverse of the requested one so TOP picks the tail. Any
            // direction other than "ASC" (case-insensitive) counts as descending. ascdesc must be
            // at least as long as orderField.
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

            // Past the last page the adjustment above can go negative, e.g. size 10, count 5, page
            // 3 gives 10 - 30 + 5 = -15. Clamping makes the query TOP 0 and return no rows.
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
            // DISTINCT is applied before ordering and TOP so duplicate rows don't take page slots.
            // The aliases ti1 and ti2 differ from the T and T1 used by GetFinalSql.
            sqlTable = string.Format("select distinct * from ({0}) as ti1", sqlTable);
            // SQL Server allows ORDER BY in a derived table only together with TOP, so the TOP
            // here is what makes this wrapper valid. topNum should be the rows through the current
            // page, as GetTopNum gives, or the reversed TOP picks the wrong slice. ascDesc needs
            // at least one field, because with none the ORDER BY is left empty.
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
            // Returns how many leading rows the inner query must keep. For example, page 3, size
            // 10, count 25 gives 30, then 5, then count itself, 25. A full page returns
            // currentPage * pagesize unchanged.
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

namespace Common.Web {
using System;
using System.Web;

/// <summary>
/// 提供在系统级别提供统一的配置管理
/// </summary>
public class AppSetting {
    /// <summary>
    /// 获取配置信息
    /// </summary>
    public static string HttpUploadModulePageGoOn {
        get {
            try {
                // The AppSettings indexer gives null for a missing key. An empty string comes back
                // only when reading the configuration throws.
                return System.Configuration.ConfigurationManager.AppSettings["HttpUploadModulePageGoOn"];
            } catch {
                return "";
            }
        }
    }
}
}

namespace Common.Web.Data {
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;

/// <summary>
/// TableHelp 的摘要说明
/// </summary>
public class TableHelp {
    /// <summary>
    /// 自己写分页的NB程序
    /// </summary>
    /// <param name="originalDT">为分页钱的table</param>
    /// <param name="currentPage">当前页</param>
    /// <param name="pageSize">每页条数</param>
    /// <returns></returns>
    public static DataTable GetSplitTable(DataTable originalDT, int currentPage, int pageSize) {
        // Clone copies the schema only, so an empty page still has the columns.
        DataTable setDT = originalDT.Clone();

        int all = originalDT.Rows.Count;

        // Here currentPage starts at 1: page 3 of size 10 over 25 rows copies rows 20 to 24, i.e.
        // 5 rows. A page below 1 makes beginRow negative, and indexing Rows then throws. A page
        // past the end returns an empty table.
        int beginRow = (currentPage - 1) * pageSize;
        int endRow = beginRow + pageSize;

        for (int i = beginRow; i < all && i < endRow; i++) {
            setDT.ImportRow(originalDT.Rows [i]);
        }
        return setDT;
    }
}
}
