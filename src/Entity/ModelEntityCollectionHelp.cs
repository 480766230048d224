/*
 * Creates one T per DataTable row or per IDataReader row, fills it through BaseModelEntity's
 * setters, and adds it to a new list of type L in source order.
 */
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
            // Reads until Read returns false. The reader is neither closed nor disposed here, so
            // that stays with the caller.
            while (reader.Read()) {
                T setValue = new T();
                setValue.SetFromIDataReader(reader);
                list.Add(setValue);
            }
            return list;
        }
    }
}
