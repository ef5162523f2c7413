using System;
using System.Collections.ObjectModel;
using System.Linq;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;

namespace PrinoRa.Wpf.ViewModels;

/// <summary>
/// Dialog that creates a user-defined in-store code format for the protocol passed in
/// ("ProtocolType"): its fields in order with their digit counts, and whether the last field is a
/// check digit and the field before the price a price check digit. Create saves the format and
/// closes with OK.
/// </summary>
public class UserDefinedInstoreCodeViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// 1行分のフィールド設定
    /// </summary>
    public class FieldItem
    {
        public ReactiveProperty<string> Name { get; } = new("");
        public ReactiveProperty<int> Digits { get; } = new(1);
    }

    public string Title => Resource.DlgCreateCustomBarcodeFormatTitle;

    public ObservableCollection<FieldItem> Fields { get; } = new();
    public ReactiveProperty<bool> IsCheckDigitUsed { get; } = new();
    public ReactiveProperty<bool> IsPriceCheckDigitUsed { get; } = new();

    public DelegateCommand AddFieldCommand { get; }
    public DelegateCommand<FieldItem> RemoveFieldCommand { get; }
    public DelegateCommand CreateCommand { get; }
    public DelegateCommand CancelCommand { get; }

    public event Action<IDialogResult> RequestClose;

    private readonly IInstoreCodeInfoService _instoreCodeInfoService;
    private readonly IWindowService _windowService;
    private ProtocolType _protocolType;

    public UserDefinedInstoreCodeViewModel(IInstoreCodeInfoService instoreCodeInfoService, IWindowService windowService)
    {
        _instoreCodeInfoService = instoreCodeInfoService;
        _windowService = windowService;

        AddFieldCommand = new DelegateCommand(() => Fields.Add(new FieldItem()));
        RemoveFieldCommand = new DelegateCommand<FieldItem>(field => Fields.Remove(field));
        CreateCommand = new DelegateCommand(Create);
        CancelCommand = new DelegateCommand(() =>
        {
            // Fields already entered are only discarded after confirmation.
            if (Fields.Any(f => !string.IsNullOrEmpty(f.Name.Value)) &&
                _windowService.ShowSimpleQuestionDialog(Resource.DlgCreateCustomBarcodeFormatCancelMessage) != ButtonResult.OK)
            {
                return;
            }
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        });
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        _protocolType = parameters.GetValue<ProtocolType>("ProtocolType");
        Fields.Clear();
        Fields.Add(new FieldItem());
    }

    /// <summary>
    /// The digits must add up to the barcode's length (13 or 8), a check digit or price check digit
    /// takes one digit, and the name, made of "field(digits)" in order, must be new.
    /// </summary>
    private void Create()
    {
        var fields = Fields.ToList();
        var totalDigits = _protocolType == ProtocolType.JAN13 ? 13 : 8;
        if (fields.Count == 0 || fields.Any(f => string.IsNullOrEmpty(f.Name.Value) || f.Digits.Value <= 0) ||
            fields.Sum(f => f.Digits.Value) != totalDigits)
        {
            _windowService.ShowSimpleErrorDialog(Resource.DlgCustomBarcodeCheckFieldMessage);
            return;
        }
        // The check digit is the last field and the price check digit the one before the price
        // digits, as InstoreCodeProperty reads them.
        var checkDigitIndexes = new[]
        {
            IsCheckDigitUsed.Value ? fields.Count - 1 : -1,
            IsPriceCheckDigitUsed.Value ? fields.Count - (IsCheckDigitUsed.Value ? 3 : 2) : -1,
        };
        if (checkDigitIndexes.Any(i => i != -1 && (i < 0 || fields[i].Digits.Value != 1)))
        {
            _windowService.ShowSimpleErrorDialog(Resource.DlgCreateCustomBarcodeFormatCheckDigitsMessage);
            return;
        }

        var formatName = string.Concat(fields.Select(f => $"{f.Name.Value}({f.Digits.Value})"));
        var formats = _instoreCodeInfoService.GetUserDefinedInfo(_protocolType.ToString());
        if (formats.Any(f => f.FormatName == formatName))
        {
            _windowService.ShowSimpleErrorDialog(Resource.DlgCreateCustomBarcodeFormatDuplicatedMessage);
            return;
        }
        formats.Add(new FormatDetail(formatName,
            fields.Select(f => new ProjectDetail(f.Name.Value, (uint)f.Digits.Value)).ToList(),
            IsPriceCheckDigitUsed.Value, IsCheckDigitUsed.Value));
        if (_instoreCodeInfoService.AddOrChangeUserDefinedInfo(_protocolType.ToString(), formats))
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }
    }
}
