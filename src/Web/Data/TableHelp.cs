/*
 * Pages a DataTable in memory by cloning its columns and then importing only the rows of the
 * requested page.
 */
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
        DataTable setDT = originalDT.Clone();

        int all = originalDT.Rows.Count;

        // Pages count from 1: page 3 with size 10 copies rows 20 to 29, and a page past the last
        // row gives an empty table with the same columns.
        int beginRow = (currentPage - 1) * pageSize;
        int endRow = beginRow + pageSize;

        for (int i = beginRow; i < all && i < endRow; i++) {
            setDT.ImportRow(originalDT.Rows [i]);
        }
        return setDT;
    }
}
}
