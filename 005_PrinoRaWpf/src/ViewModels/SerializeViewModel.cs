/*
 * Backs a Prism dialog that turns a cell's text into a table of values, with the work done by a
 * SerializeProperty instance. OnDialogOpened passes the current cell and the table size to the
 * model. Each DataTable the model produces then flows into DatabaseSource for the grid. While a
 * range button is checked, the user picks up to two ranges. The Selecting copies hold the ranges
 * in progress and recheck IsRangeButtonEnabled, and Range1 and Range2 commit a range to the model.
 * Serialize releases both buttons and passes the steps, counts and options to the model. OK
 * returns the current table as "Result".
 */
using System;
using System.Data;
using System.Reactive.Linq;
using System.Windows.Controls;
using Reactive.Bindings;
using System.Reactive.Disposables;
using Reactive.Bindings.Extensions;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace PrinoRa.Wpf.ViewModels;

public class SerializeViewModel : BindableBase, IDialogAware
{
    public DelegateCommand CancelCommand { get; }
    public DelegateCommand OKCommand { get; }
    public DelegateCommand SerializeCommand { get; }
    public DelegateCommand<DataGridRowEventArgs> LoadingRowCommand { get; }
    
    public ReactiveProperty<DataTable> DatabaseSource { get; }
    
    /// <summary>
    /// Read straight from the model, so the view sees a new value only when the model raises a
    /// change (see the handler wired in the constructor).
    /// </summary>
    public string InitialText => _serializeProperty.InitialText;
    
    public (int Start, int End) Range1
    {
        get { return _serializeProperty.Range1; }
        // Committing a range also overwrites its Selecting copy, which rechecks whether the range
        // buttons stay enabled.
        set { _serializeProperty.Range1 = Range1Selecting = value; }
    }
    
    public (int Start, int End) Range2
    {
        get { return _serializeProperty.Range2; }
        set { _serializeProperty.Range2 = Range2Selecting = value; }
    }
    
    private (int Start, int End) _range1Selecting;
    
    /// <summary>
    /// Working copy of the first range while it is being picked. Each set asks the model whether
    /// both current selections can be used together and stores the answer in IsRangeButtonEnabled.
    /// </summary>
    public (int Start, int End) Range1Selecting
    {
        get => _range1Selecting;
        set
        {
            _range1Selecting = value;
            IsRangeButtonEnabled.Value = _serializeProperty.CheckRangesAvailable(Range1Selecting, Range2Selecting);
        }
    }
    
    private (int Start, int End) _range2Selecting;
    
    public (int Start, int End) Range2Selecting
    {
        get => _range2Selecting;
        set
        {
            _range2Selecting = value;
            IsRangeButtonEnabled.Value = _serializeProperty.CheckRangesAvailable(Range1Selecting, Range2Selecting);
        }
    }
    
    /// <summary>
    /// Step and count for each range's series; all four start at 1.
    /// </summary>
    public ReactiveProperty<int> Range1Step { get; }
    public ReactiveProperty<int> Range1Count { get; }
    public ReactiveProperty<int> Range2Step { get; }
    public ReactiveProperty<int> Range2Count { get; }
    public ReadOnlyReactiveProperty<bool> MultiSerializeEnabled { get; }
    public ReactiveProperty<bool> MultiSerializeChecked { get; }
    public ReactiveProperty<bool> SimultaneousChecked { get; }
    public ReactiveProperty<bool> IsHorizontalOutput { get; }

    public ReactiveProperty<bool> RangeButton1Checked { get; }
    public ReactiveProperty<bool> RangeButton2Checked { get; }
    public ReactiveProperty<bool> IsRangeButtonEnabled { get; }
    
    public ReadOnlyReactiveProperty<bool> IsChangingRange { get; }
    
    public string Title => Resource.DlgSerializeTitle;

    public event Action<IDialogResult> RequestClose;

    private readonly SerializeProperty _serializeProperty;
    
    private readonly CompositeDisposable _disposables;

    public event Action<(int Start, int End)> Range1SelectionChanged;
    public event Action<(int Start, int End)> Range2SelectionChanged;

    public SerializeViewModel()
    {
        _serializeProperty = new SerializeProperty();
        _disposables = new CompositeDisposable();
        DatabaseSource = new ReactiveProperty<DataTable>().AddTo(_disposables);
        Range1Step = new ReactiveProperty<int>(1).AddTo(_disposables);
        Range1Count = new ReactiveProperty<int>(1).AddTo(_disposables);
        Range2Step = new ReactiveProperty<int>(1).AddTo(_disposables);
        Range2Count = new ReactiveProperty<int>(1).AddTo(_disposables);
        MultiSerializeChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        SimultaneousChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsHorizontalOutput = new ReactiveProperty<bool>(false).AddTo(_disposables);
        RangeButton1Checked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        RangeButton2Checked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsRangeButtonEnabled = new ReactiveProperty<bool>(true).AddTo(_disposables);
        // A second series needs a second range.
        MultiSerializeEnabled = _serializeProperty.ObserveProperty(p => p.Range2).Select(r => r.End > 0)
            .ToReadOnlyReactiveProperty().AddTo(_disposables);
        // True while either range button is checked, that is, while a range is being changed.
        IsChangingRange = RangeButton1Checked.CombineLatest(RangeButton2Checked, (r1, r2) => r1 || r2)
            .ToReadOnlyReactiveProperty().AddTo(_disposables);
        // Pressing a range button shows its committed range in its text box again.
        RangeButton1Checked.Where(x => x).Subscribe(_ => SelectionChanged1(Range1)).AddTo(_disposables);
        RangeButton2Checked.Where(x => x).Subscribe(_ => SelectionChanged2(Range2)).AddTo(_disposables);
        // The handler is the private PropertyChanged method below, not the base class event. It
        // ignores the property name and refreshes only InitialText.
        _serializeProperty.PropertyChanged += (_, e) => PropertyChanged(e.PropertyName);
        // Every DataTable the model publishes, including the one built by InitDataTable, replaces
        // the grid source.
        _serializeProperty.ObserveProperty(p => p.DataTable).Subscribe(t => DatabaseSource.Value = t).AddTo(_disposables);

        CancelCommand = new DelegateCommand(Cancel);
        OKCommand = new DelegateCommand(Ok);
        SerializeCommand = new DelegateCommand(Serialize);
        LoadingRowCommand = new DelegateCommand<DataGridRowEventArgs>(LoadingRow);
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        var currentCell = parameters.GetValue<string>("CurrentCell");
        var columns = parameters.GetValue<int>("Columns");
        var rows = parameters.GetValue<int>("Rows");

        // The model builds the initial table from the cell text and the given number of columns
        // and rows.
        _serializeProperty.InitDataTable(currentCell, columns, rows);
    }

    private void LoadingRow(DataGridRowEventArgs e)
    {
        // Row headers show 1-based numbers: the row at index 0 is labelled 1.
        e.Row.Header = e.Row.GetIndex() + 1;
    }

    private void PropertyChanged(string propertyName)
    {
        RaisePropertyChanged(nameof(InitialText));
    }

    private void SelectionChanged1((int Start, int End) range)
    {
        // Raised only when range button 1 becomes checked, with the committed first range.
        Range1SelectionChanged?.Invoke(range);
    }

    private void SelectionChanged2((int Start, int End) range)
    {
        Range2SelectionChanged?.Invoke(range);
    }

    /// <summary>
    /// Releasing the range buttons commits the ranges being chosen before the series is made.
    /// </summary>
    private void Serialize()
    {
        RangeButton1Checked.Value = false;
        RangeButton2Checked.Value = false;
        // The multiple-series option takes effect only when it is checked and a second range with
        // an end above 0 exists.
        _serializeProperty.Serialize(Range1Step.Value, Range1Count.Value, Range2Step.Value, Range2Count.Value,
            MultiSerializeChecked.Value && MultiSerializeEnabled.Value, SimultaneousChecked.Value, IsHorizontalOutput.Value);
    }

    private void Cancel()
    {
        RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
    }

    private void Ok()
    {
        // OK returns whatever table is current, whether or not Serialize has run. The caller reads
        // it under "Result".
        var parameters = new DialogParameters
        {
            {"Result", DatabaseSource.Value},
        };
        RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
    }
}
