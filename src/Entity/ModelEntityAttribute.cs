/*
 * Marks a property with a column name, given in the constructor and readable through ColumnName.
 * It can be applied once per property and is not inherited by overriding properties.
 */
using System;

namespace Common.Entity
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class ModelEntityAttribute : Attribute
    {
        private string _ColumnName = null;

        public string ColumnName {
            get {
                return _ColumnName;
            }
        }

        public ModelEntityAttribute(string _ColumnName)
        {
            this._ColumnName = _ColumnName;
        }
    }
}
