/*
 * Lists a DataTable's column names lazily, in the collection's column order.
 */
using System.Data;

namespace LbxViewBase.Wpf.Extension;

public static class DataTableExtension
{
    public static IEnumerable<string> ToColumnNames(this DataColumnCollection columns)
    {
        return columns.OfType<DataColumn>().Select(col => col.ColumnName);
    }
}
