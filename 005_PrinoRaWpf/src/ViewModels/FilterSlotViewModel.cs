/*
 * Holds the editable state of one filter slot: a column from AvailableColumns, a text operator, a
 * numeric operator and a value, all with change notification. Picking a column sets
 * FilterColumnType from it and may reset both operators. ApplyFrom restores a saved
 * ColumnFilterCondition without that reset. Reset returns the slot to the first column and default
 * values. ToFilterCondition turns the slot back into a condition, or null.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.ViewModels;

public class FilterSlotViewModel : BindableBase
{
    public int SlotNumber { get; set; }

    private IReadOnlyList<FilterColumnInfo> _availableColumns = [];
    public IReadOnlyList<FilterColumnInfo> AvailableColumns
    {
        get => _availableColumns;
        set => SetProperty(ref _availableColumns, value);
    }

    public IReadOnlyList<TextFilterOperator> TextOperators { get; } =
    [
        TextFilterOperator.Equals,
        TextFilterOperator.NotEquals,
        TextFilterOperator.StartsWith,
        TextFilterOperator.NotStartsWith,
        TextFilterOperator.EndsWith,
        TextFilterOperator.NotEndsWith,
        TextFilterOperator.Contains,
        TextFilterOperator.NotContains
    ];

    public IReadOnlyList<NumericFilterOperator> NumericOperators { get; } =
    [
        NumericFilterOperator.Equal,
        NumericFilterOperator.NotEqual,
        NumericFilterOperator.GreaterThan,
        NumericFilterOperator.GreaterThanOrEqual,
        NumericFilterOperator.LessThan,
        NumericFilterOperator.LessThanOrEqual
    ];

    private FilterColumnInfo? _selectedColumn;
    public FilterColumnInfo? SelectedColumn
    {
        get => _selectedColumn;
        set
        {
            // A missing previous column counts as Text, and previousExisted tells that case apart
            // from a real Text column.
            var previousColumnType = _selectedColumn?.ColumnType ?? FilterColumnType.Text;
            bool previousExisted = _selectedColumn is not null;
            if (SetProperty(ref _selectedColumn, value))
            {
                var newColumnType = value?.ColumnType ?? FilterColumnType.Text;
                FilterColumnType = newColumnType;
                // Example: switching from one Text column to another keeps the operators.
                // Switching from Text to another type, or from no column, resets them to Contains
                // and Equal.
                if (!previousExisted || newColumnType != previousColumnType)
                {
                    SelectedTextOperator = TextFilterOperator.Contains;
                    SelectedNumericOperator = NumericFilterOperator.Equal;
                }
            }
        }
    }

    private FilterColumnType _filterColumnType = FilterColumnType.Text;
    public FilterColumnType FilterColumnType
    {
        get => _filterColumnType;
        private set => SetProperty(ref _filterColumnType, value);
    }

    private TextFilterOperator _selectedTextOperator = TextFilterOperator.Contains;
    public TextFilterOperator SelectedTextOperator
    {
        get => _selectedTextOperator;
        set => SetProperty(ref _selectedTextOperator, value);
    }

    private NumericFilterOperator _selectedNumericOperator = NumericFilterOperator.Equal;
    public NumericFilterOperator SelectedNumericOperator
    {
        get => _selectedNumericOperator;
        set => SetProperty(ref _selectedNumericOperator, value);
    }

    private string _filterValue = "";
    public string FilterValue
    {
        get => _filterValue;
        set => SetProperty(ref _filterValue, value);
    }

    public void Reset()
    {
        // If AvailableColumns is empty, this leaves no column selected and FilterColumnType falls
        // back to Text.
        SelectedColumn = AvailableColumns?.FirstOrDefault();
        SelectedTextOperator = TextFilterOperator.Contains;
        SelectedNumericOperator = NumericFilterOperator.Equal;
        FilterValue = "";
    }

    public void ApplyFrom(ColumnFilterCondition condition)
    {
        var column = AvailableColumns?.FirstOrDefault(c => c.ColumnName == condition.ColumnName);
        // A condition naming an unknown column leaves the slot unchanged.
        if (column == null) return;

        _selectedColumn = column; // 直接フィールドに設定してTextOperator・NumericOperatorのリセットを回避
        // The type comes from the condition, not from the column's own ColumnType.
        FilterColumnType = condition.FilterColumnType;
        // This is raised by hand because the direct field assignment bypasses SetProperty's
        // notification.
        RaisePropertyChanged(nameof(SelectedColumn));
        SelectedTextOperator = condition.TextOperator;
        SelectedNumericOperator = condition.NumericOperator;
        FilterValue = condition.FilterValue;
    }

    public ColumnFilterCondition? ToFilterCondition()
    {
        // A slot without a column or with an empty value yields null, so it adds no condition.
        if (_selectedColumn == null || string.IsNullOrEmpty(_filterValue))
            return null;

        // The type is taken from the selected column, so it can differ from a FilterColumnType
        // restored by ApplyFrom.
        return new ColumnFilterCondition
        {
            ColumnName = _selectedColumn.ColumnName,
            DisplayName = _selectedColumn.DisplayName,
            FilterColumnType = _selectedColumn.ColumnType,
            TextOperator = _selectedTextOperator,
            NumericOperator = _selectedNumericOperator,
            FilterValue = _filterValue
        };
    }
}
