/*
 * Base for stored procedure parameter objects. A subclass names the procedure and lists its
 * parameter values, and InitAttribute fills the subclass's public properties from the current row
 * of a BaseDataEntity by matching property names to column names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

namespace Common.Entity
{
    /// <summary>
    /// 数据库对象存储基类(相当于数据集 DataSet 中的一个表(DataTable))用于大范围的数据查询与修改等。证本地Table有主键的情况下是枚举数据库Table的"行"数组
    /// 这样可减少代码，只要继承这个类，并实现一个表的结构。表映射存储过程（当然也可以映射字段或其他可映射上的元素）
    /// 为什么要用这个类。当用存储过程从数据库中取得多行数据[一行数据是一个结构，里面有字段等元素]，数据库中的数据变量与本地变量变量一一对应时。
    /// 只需调用 ProcEntityHelp.Invoke(Command) 方法，如果有多行返回数据，这数据可以当成一个数组来着待。用 foreach 遍历，这样减少了一行行手工填写变量的繁琐过程。
    /// 说明：MoveFirst,MoveLast,MoveNext是根据object[]数组来进行内部控制的。
    /// </summary>
    public abstract class BaseProcEntity
    {
        #region 手工编写区 不能去掉该区
        /// <summary>
        /// 获取存储过程名
        /// </summary>
        /// <returns></returns>
        public abstract string GetProcName();



        /// <summary>
        /// 获取存储过程参数列表
        /// </summary>
        /// <returns></returns>
        public abstract Object[] GetObjects();

        #region 避免重复过多代码块
        /// <summary>
        /// 初始化属性 方便IList list = new List{类名}()。因为 List{类名}调用也可以调用里面的InitAttribute方法。
        /// </summary>
        /// <param name="obj"></param>
        public void InitAttribute(BaseDataEntity obj)
        {
            // Nothing is copied from an empty entity. A cursor at -1 is first moved to row 0.
            // Every public property here needs a same-named column, or reading its value fails.
            if (obj.Count() > 0)
            {
                if (obj.GetCurrentRow() == -1)
                {
                    obj.MoveNext();
                }

                PropertyInfo info;
                PropertyInfo[] infoAry = this.GetType().GetProperties();
                for (int i = 0; i < infoAry.Length; i++)
                {
                    info = infoAry[i];
                    info.SetValue(this, obj.GetValueFromName(info.Name), null);
                }
            }
        }
        #endregion


        #endregion
    }
}
