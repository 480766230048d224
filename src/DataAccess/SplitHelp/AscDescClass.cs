/*
 * Collects sort fields, each paired with ascending or descending. It turns them either into one
 * ORDER BY list or into two parallel arrays that SplitPage reads when it builds paging SQL.
 * Entries are kept in a ListDic and read back position by position, from 0 to Count - 1, through
 * IndexOfKey and IndexOfValue.
 */
namespace Common.DataAccess.SplitHelp {
using System;
using System.Collections.Generic;
using System.Text;
using Common.Utilities;

    /// <summary>
    /// 排序状态枚举，公用的，可以方便的处理排序的组包
    /// </summary>
    public class AscDescClass {

        /// <summary>
        /// Any value other than asc comes out as desc.
        /// </summary>
        private string GetAscDesEnumString(AscDescEnum ascDescEnum) {
            if (ascDescEnum == AscDescEnum.asc) return "asc";
            else return "desc";
        }

        /// <summary>
        /// Returns the fields in position order. GetFieldAscDesc gives the direction at the same
        /// index, so the two arrays must be read together.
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
            _Dic.Add(fieldSort, ascDesc);
        }

        /// <summary>
        /// 移除排序属性
        /// </summary>
        /// <param name="fieldSort">排序字段</param>
        public void Remove(string fieldSort) {
            // Removing a field that is not present does nothing.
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
            // With no fields the result is an empty string.
            if (_Dic.Count == 0) {
                return "";
            } else {
                StringBuilder sb = new StringBuilder("");
                // Entries are joined by a comma with no spaces around it: (userID, desc) then
                // (StartDate, asc) give "userID desc,StartDate asc".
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
}
