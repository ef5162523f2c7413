/*
 * Holds one filterable column's key name, its display text and its FilterColumnType.
 */
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.ViewModels;

public class FilterColumnInfo
{
    public string ColumnName { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public FilterColumnType ColumnType { get; set; }
}
