using System.Collections.Generic;
using System.Data;

namespace Common.Entity
{
    /// <summary>
    /// 传入一个 DataTable 或 IDataReader 返回一个 IList ,跟ProcEntityHelp 不同,这个方法只是类型转换,跟数据表无关
    /// </summary>
    public class ModelEntityHelp<T> where T : BaseModelEntity, new()
    {
        /// <summary>
        /// 传入一个 DataTable ，返回实体存储类的 IList 集合
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static IList<T> Get_IList(DataTable dt)
        {
            IList<T> list = new List<T>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // T needs a public parameterless constructor. One new instance is made per row,
                // filled by SetFromDataRow, in row order.
                T t = new T();
                t.SetFromDataRow(dt.Rows[i]);
                list.Add(t);
            }

            return list;
        }

        /// <summary>
        /// 传入一个 IDataReader ，返回实体存储类的 IList 集合
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static IList<T> Get_IList(IDataReader reader)
        {
            IList<T> list = new List<T>();
            // Reads until the reader is exhausted and leaves it open, so closing it stays with the
            // caller.
            while (reader.Read())
            {
                T t = new T();
                t.SetFromIDataReader(reader);
                list.Add(t);
            }
            return list;
        }
    }
}
