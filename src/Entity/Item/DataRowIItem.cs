/*
 * Walks the columns of one DataRow as an enumerator, exposing each cell value, its column name and
 * whether it is null.
 */
using System.Data;
namespace Common.Entity.Item
{
    public class DataRowIItem : IItem
    {
        protected DataRow dr;
        protected int currentIndex;
        public DataRowIItem(DataRow dr)
        {
            this.dr = dr;
            // Starts before the first column, so MoveNext must run before Current or CurrentName
            // is read.
            currentIndex = -1;
        }
        #region IItem 成员
        public string CurrentName
        {
            get { return dr.Table.Columns[currentIndex].ColumnName; }
        }
        #endregion
        #region IEnumerator 成员
        public object Current
        {
            get { return dr[currentIndex]; }
        }
        public bool IsNull
        {
            get
            {
                return dr == null || dr.IsNull(currentIndex);
            }
        }
        public bool MoveNext()
        {
            currentIndex++;
            // Returns false once the index passes the last column; Reset goes back to the start.
            return currentIndex < dr.Table.Columns.Count;
        }
        public void Reset()
        {
            currentIndex = -1;
        }
        #endregion
    }
}
