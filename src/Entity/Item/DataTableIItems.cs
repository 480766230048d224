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
