/*
 * Backs a numeric input dialog. OnDialogOpened loads the title, current value, limits, unit text,
 * step and decimal setting from the dialog parameters. OK returns the entered value under "Value".
 * The OK command can run only while Value holds a number, and each change of Value re-evaluates
 * that. Closing the dialog disposes the reactive property and its subscription.
 */
using System;
using System.Reactive.Disposables;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public sealed class SetCellSizeViewModel : BindableBase, IDialogAware, IDisposable
{
    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public event Action<IDialogResult>? RequestClose;
    
    public double MinimumValue
    {
        get => _minimumValue;
        private set => SetProperty(ref _minimumValue, value);
    }
    public double MaximumValue
    {
        get => _maximumValue;
        private set => SetProperty(ref _maximumValue, value);
    }
    
    public string UnitText
    {
        get => _unitText;
        private set => SetProperty(ref _unitText, value);
    }
    
    public double Step
    {
        get => _step;
        private set => SetProperty(ref _step, value);
    }
    
    public double Decimal
    {
        get => _decimal;
        private set => SetProperty(ref _decimal, value);
    }

    public ReactiveProperty<double?> Value { get; }

    public DelegateCommand OKCommand { get; }
    public DelegateCommand CancelCommand { get; }
    
    private string _title = string.Empty;
    private double _minimumValue;
    private double _maximumValue;
    private string _unitText = string.Empty;
    private double _step;
    private double _decimal;

    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    public SetCellSizeViewModel()
    {
        // Nullable so that an empty entry can be told apart from zero.
        Value = new ReactiveProperty<double?>().AddTo(_disposables);
        
        // A null value, as when no CurrentValue was passed, keeps OK disabled.
        OKCommand = new DelegateCommand(Apply, () => Value.Value.HasValue);
        // Each change of Value makes the view re-query the OK command's can-execute check.
        Value.Subscribe(_ => OKCommand.RaiseCanExecuteChanged()).AddTo(_disposables);

        CancelCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
    }
    
    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
        // After closing, Value and its OK refresh subscription are disposed.
        Dispose();
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        Title = parameters.GetValue<string>("Title") ?? string.Empty;
        // Without a CurrentValue key the entry starts empty, and OK stays disabled until a number
        // is entered.
        Value.Value = parameters.ContainsKey("CurrentValue") ? parameters.GetValue<double?>("CurrentValue") : null;
        
        // The limits, unit text, step and decimal setting are read without key checks, unlike
        // CurrentValue.
        MinimumValue = parameters.GetValue<double>("MinValue");
        MaximumValue = parameters.GetValue<double>("MaxValue");
        UnitText = parameters.GetValue<string?>("UnitText") ?? string.Empty;
        Step = parameters.GetValue<double>("Step");
        Decimal = parameters.GetValue<double>("Decimal");
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
    
    private void Apply()
    {
        // The result carries the value as a nullable double, which is not null here because OK
        // runs only when Value has a value.
        var dialogResult = new DialogResult(
            ButtonResult.OK,
            new DialogParameters { { "Value", Value.Value } });
        RequestClose?.Invoke(dialogResult);
    }
}
