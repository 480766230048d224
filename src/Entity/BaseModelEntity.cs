/*
 * Fills a model's public properties that carry ModelEntityAttribute, from a DataRow or from the
 * current row of an IDataReader, matching the attribute's column name. Both paths share
 * GetColumnName and SetValue. A column absent from the source leaves its property unchanged.
 */
using System;
using System.Data;
using System.Reflection;

namespace Common.Entity
{
    /// <summary>
    /// 模型实体基类：带 [ModelEntity("列名")] 的公共属性从同名列取值
    /// </summary>
    public abstract class BaseModelEntity
    {
        /// <summary>
        /// 从数据行取值
        /// </summary>
        public void SetFromDataRow(DataRow dr)
        {
            foreach (PropertyInfo info in GetType().GetProperties())
            {
                string column = GetColumnName(info);
                if (column != null && dr.Table.Columns.Contains(column))
                {
                    SetValue(info, dr[column]);
                }
            }
        }

        /// <summary>
        /// 从读取器的当前行取值
        /// </summary>
        public void SetFromIDataReader(IDataReader reader)
        {
            foreach (PropertyInfo info in GetType().GetProperties())
            {
                string column = GetColumnName(info);
                if (column == null)
                {
                    continue;
                }
                // Names are compared ignoring case and the first matching column wins; the reader
                // must already be positioned on a row by Read.
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (string.Equals(reader.GetName(i), column, StringComparison.OrdinalIgnoreCase))
                    {
                        SetValue(info, reader.GetValue(i));
                        break;
                    }
                }
            }
        }

        private static string GetColumnName(PropertyInfo info)
        {
            ModelEntityAttribute attribute = (ModelEntityAttribute)Attribute.GetCustomAttribute(info, typeof(ModelEntityAttribute));
            return attribute == null ? null : attribute.ColumnName;
        }

        private void SetValue(PropertyInfo info, object value)
        {
            // Null and DBNull are skipped, so the property keeps the value it had before.
            if (value == null || value is DBNull)
            {
                return;
            }
            // Convert.ChangeType cannot target Nullable<T>, so an int? property is filled by
            // converting to int. A value that cannot be converted throws and stops the fill
            // partway through.
            Type type = Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType;
            info.SetValue(this, Convert.ChangeType(value, type), null);
        }
    }
}
