/*
 * Holds one column's filter settings as bindable properties. Each setter goes through Prism's
 * SetProperty, which stores the value and raises PropertyChanged only when the new value differs
 * from the current one.
 */
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Filter condition for a single column.
/// </summary>
public class ColumnFilterCondition : BindableBase
{
    /// <summary>
    /// Initialized with null!, so ColumnName and DisplayName must be assigned before anything reads
    /// them.
    /// </summary>
    private string _columnName = null!;
    private string _displayName = null!;
    private FilterColumnType _filterColumnType;
    /// <summary>
    /// Text filters default to Contains, while the numeric operator starts at its enum's default
    /// value.
    /// </summary>
    private TextFilterOperator _textOperator = TextFilterOperator.Contains;
    private NumericFilterOperator _numericOperator;
    private string _filterValue = "";

    public string ColumnName
    {
        get => _columnName;
        set => SetProperty(ref _columnName, value);
    }

    public string DisplayName
    {
        get => _displayName;
        set => SetProperty(ref _displayName, value);
    }

    public FilterColumnType FilterColumnType
    {
        get => _filterColumnType;
        set => SetProperty(ref _filterColumnType, value);
    }

    public TextFilterOperator TextOperator
    {
        get => _textOperator;
        set => SetProperty(ref _textOperator, value);
    }

    public NumericFilterOperator NumericOperator
    {
        get => _numericOperator;
        set => SetProperty(ref _numericOperator, value);
    }

    public string FilterValue
    {
        get => _filterValue;
        set => SetProperty(ref _filterValue, value);
    }

    /// <summary>
    /// Copies every setting into a new instance, which starts with no PropertyChanged subscribers.
    /// Editing the copy therefore leaves the original and its bindings untouched.
    /// </summary>
    public ColumnFilterCondition Clone()
    {
        return new ColumnFilterCondition
        {
            ColumnName = _columnName,
            DisplayName = _displayName,
            FilterColumnType = _filterColumnType,
            TextOperator = _textOperator,
            NumericOperator = _numericOperator,
            FilterValue = _filterValue
        };
    }
}
