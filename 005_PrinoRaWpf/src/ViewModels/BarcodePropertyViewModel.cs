/*
 * Backs the barcode panel of a WPF label editor by binding nearly every setting two-way to one
 * shared PtBarcodeObjectProperty model through Reactive.Bindings, so a change on either side
 * reaches the other. The constructor builds those bindings and commands, and OnNavigatedTo then
 * takes the object handler, numbering, merge-field and input-method models from navigation
 * parameters and hooks selection, printer and database events. Typed barcode text goes through
 * BarcodeDataTextBox_PreviewTextInput and BarcodeDataTextBox_TextChanged, which check it against
 * the model and roll back to _oldData when it is rejected. BarcodeTextChanged then tells the view
 * which text and caret offset to show.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;
using LibLbx;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Properties;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class BarcodePropertyViewModel : ObjectPropertyViewModel
{
    /// <summary>
    /// Shared model behind almost every property here; the two-way bindings read and write it
    /// directly, and it also does data validation, trimming of excess input and selection tracking.
    /// </summary>
    private readonly PtBarcodeObjectProperty _barcodeProperty;

    private readonly IPrinterFactoryService _printerFactoryService;

    /// <summary>
    /// These three are set only in OnNavigatedTo and stay null until a navigation supplies them,
    /// which is why later uses go through the null-conditional operator.
    /// </summary>
    private MergeFieldProperty _mergeFieldProperty;

    private NumberingProperty _numberingProperty;

    private InputMethodProperty _inputMethodProperty;

    /// <summary>
    /// Set from navigation; OpenInstoreCodeSetting reads CurrentLbxfilePath from it, so the command
    /// needs a navigation to have happened first.
    /// </summary>
    private LbxFileOperator _lbxFileOperator;

    private string _jobName;

    public override string Header => Resource.ELblObjPnlBrcdBrcd;

    public override PtObjectType ObjectType => PtObjectType.Barcode;

    /// <summary>
    /// Caption for the data input area; OnNavigatedTo and the printer event choose between two
    /// resource strings, depending on whether the current printer supports custom commands.
    /// </summary>
    public ReactiveProperty<string> DataText { get; } = new("");

    /// <summary>
    /// The merge-field and input-method properties with setters keep their own instances only until
    /// OnNavigatedTo replaces them with the shared instances from the supplied models.
    /// </summary>
    public ReactiveProperty<bool> IsMergeFieldVisible { get; set; } = new();

    public ObservableCollection<string> MergeFieldList { get; set; } = [];

    public ReactiveProperty<int> SelectedMergeFieldIndex { get; set; } = new();

    public ReactiveProperty<bool> IsMergeFieldEnabled { get; set; } = new();

    public ReactiveProperty<bool> IsCustomCommandSupported { get; } = new();

    public ReactiveProperty<bool> IsBarcodeDataTextBoxVisible { get; set; } = new();

    /// <summary>
    /// Null until OnNavigatedTo assigns the input-method model's list; DatabaseFieldList below
    /// works the same way.
    /// </summary>
    public ObservableCollectionExtended<ObjectInputMethodInfo> InputDataMethodList { get; set; }

    public ReactiveProperty<ObjectInputMethodInfo> SelectedInputMethod { get; set; } = new();

    public ReactiveProperty<bool> IsInputMethodEnabled { get; set; } = new();

    public ReactiveProperty<bool> IsInstoreCodeVisible { get; set; } = new();

    public DelegateCommand InstoreCodeSettingCommand { get; }

    public ObservableCollectionExtended<string> DatabaseFieldList { get; set; }

    public ReactiveProperty<int> SelectedDatabaseFieldIndex { get; set; } = new();

    public ReactiveProperty<bool> IsDatabaseFieldVisible { get; set; } = new();

    public BarcodeEditControlSwitcher ControlSwitcher { get; }

    public ReadOnlyReactiveProperty<string> ProtocolName { get; }

    public DelegateCommand ProtocolChangeCommand { get; }

    /// <summary>
    /// Display items for the barcode models of the current protocol; ModelsChanged rebuilds the
    /// list whenever the model's BarcodeModels collection changes.
    /// </summary>
    public ObservableCollectionExtended<LocalizedEnum<AllBarcodesModelId>> ModelList { get; }

    /// <summary>
    /// Two-way bound to the model's BarcodeModelIndex and used as an index into BarcodeModels by
    /// GetCharactersValue.
    /// </summary>
    public ReactiveProperty<int> SelectedModelListIndex { get; }

    // 入力テキストボックスの使用可否
    public ReactiveProperty<bool> IsTextBoxEnabled { get; } = new();

    public ReadOnlyReactiveProperty<bool> IsTextBoxInputMethodEnabled { get; }

    public ReadOnlyReactiveProperty<bool> IsInputNumberOfDigitsEnabled { get; }

    public ReadOnlyReactiveProperty<bool> IsZipDigitsEnable { get; }

    public ReadOnlyReactiveProperty<bool> IsFixedNumberOfDigits { get; }

    public ReadOnlyReactiveProperty<bool> IsZipAutoDigitsEnable { get; }

    public ReadOnlyReactiveProperty<int> MaxInputNumberOfDigits { get; }

    public ReadOnlyReactiveProperty<int> MinInputNumberOfDigits { get; }

    /// <summary>
    /// Caption above the digit-count input; SetCharactersAndNumberOfDigitsValue resets it to the
    /// generic text and then overrides it for GS1 composite and IMB.
    /// </summary>
    public ReactiveProperty<string> NumberOfDigitsTextTitle { get; }

    public ReactiveProperty<int> NumberOfDigits { get; }

    public ReactiveProperty<int> NumberOfZipDigits { get; }

    public ReactiveProperty<bool> IsAutoDigits { get; }

    public ReactiveProperty<bool> IsFillZero { get; }

    public ReadOnlyReactiveProperty<bool> IsFillZeroEnabled { get; }

    public ReactiveProperty<bool> IsCheckDigit { get; }

    public ReadOnlyReactiveProperty<bool> IsCheckDigitEnabled { get; }

    /// <summary>
    /// Caption text built by GetCharactersValue; it is refreshed when the protocol or the
    /// start/stop code changes.
    /// </summary>
    public ReactiveProperty<string> Characters { get; }

    public ReactiveProperty<string> LinearCharacters { get; }

    /// <summary>
    /// Text of the data box; its converters uppercase CODE39 and CODABAR data and hold back
    /// unacceptable input, as set up in the constructor.
    /// </summary>
    public ReactiveProperty<string> BarcodeData { get; }

    public ObservableCollection<BarcodeControlCode> ControlCodes { get; }

    public DelegateCommand<object> ControlCodeCommand { get; }

    /// <summary>
    /// Plain pass-throughs to the model, with no notification of their own; the constructor's
    /// BarcodeData observer raises PropertyChanged for them when the protocol is GS1 composite or
    /// MaxiCode.
    /// </summary>
    public string LinearData
    {
        get => _barcodeProperty.LinearData;
        set => _barcodeProperty.LinearData = value;
    }

    public string CompositeData
    {
        get => _barcodeProperty.CompositeData;
        set => _barcodeProperty.CompositeData = value;
    }

    public string PostCodeData
    {
        get => _barcodeProperty.PostCodeData;
        set => _barcodeProperty.PostCodeData = value;
    }

    public string CountryCodeData
    {
        get => _barcodeProperty.CountryCodeData;
        set => _barcodeProperty.CountryCodeData = value;
    }

    /// <summary>
    /// Reads and writes the model's ServiceCodeData.
    /// </summary>
    public string ServiceClassData
    {
        get => _barcodeProperty.ServiceCodeData;
        set => _barcodeProperty.ServiceCodeData = value;
    }

    public string MaxiCodeData
    {
        get => _barcodeProperty.MaxiCodeData;
        set => _barcodeProperty.MaxiCodeData = value;
    }

    public ReactiveProperty<bool> IsAdd01OnHead { get; }

    public ReactiveProperty<bool> IsRemoveParenthese { get; }

    public ReactiveProperty<bool> IsAddFNC1 { get; }

    public ReactiveProperty<bool> IsRemoveCharacter { get; }

    public ReactiveProperty<bool> IsRemoveComma { get; }

    public ReactiveProperty<bool> IsRemovePeriod { get; }

    public ReactiveProperty<bool> IsRemoveSpace { get; }

    public ReactiveProperty<bool> IsRemoveHyphen { get; }

    public ReactiveProperty<bool> IsRemoveReturn { get; }

    public ReactiveProperty<bool> IsRemoveCustom { get; }

    public ReactiveProperty<string> RemoveCustomCharacter { get; }

    public ReactiveProperty<int> BarcodeMinWidth { get; }

    public ReadOnlyReactiveProperty<int> BarcodeMaxWidth { get; }

    public ReactiveProperty<int> BarcodeWidth { get; }

    public ReadOnlyReactiveProperty<string> BarcodeWidthText { get; }

    public ReactiveProperty<int> Gs1Pdf417Ratio { get; }

    public ReadOnlyReactiveProperty<string> Gs1Pdf417RatioText { get; }

    public ReactiveProperty<bool> IsEqualizeBarChecked { get; }

    public ReactiveProperty<int> SelectedBarcodeBarRatio { get; }

    public ReactiveProperty<int> ExpandingColumnNumber { get; }

    public ReadOnlyReactiveProperty<bool> IsRemoveParentheseEnabled { get; }

    public ReadOnlyReactiveProperty<bool> IsAdd01OnHeadEnabled { get; }

    public ReadOnlyReactiveProperty<bool> IsExpandingColumnNumberEnabled { get; }

    public ReactiveProperty<int> QrCodeEccLevel { get; }

    public ReadOnlyReactiveProperty<string> QrCodeEccLevelText { get; }

    public ReactiveProperty<int> Pdf417EccLevel { get; }

    public ReadOnlyReactiveProperty<string> Pdf417EccLevelText { get; }

    public ReactiveProperty<int> AztecCodeEccLevel { get; }

    /// <summary>
    /// Each of these three lists holds every value of its enum, created once; the matching Selected
    /// property maps the model's enum value to the list entry and back.
    /// </summary>
    public ObservableCollection<LocalizedEnum<BarcodeCellSizeId>> CellSizeList { get; }

    public ReactiveProperty<LocalizedEnum<BarcodeCellSizeId>> SelectedCellSize { get; }

    public ObservableCollection<LocalizedEnum<MbcsPageNumberId>> MbcsPageNumberList { get; }

    public ReactiveProperty<LocalizedEnum<MbcsPageNumberId>> SelectedMbcsPageNumber { get; }

    public ObservableCollection<LocalizedEnum<CodaBarStartStopCodeId>> StartStopCodeList { get; }

    public ReactiveProperty<LocalizedEnum<CodaBarStartStopCodeId>> SelectedStartStopCode { get; }

    public ReactiveProperty<int> QrCodeVersion { get; }

    public ReadOnlyReactiveProperty<int> QrCodeVersionMax { get; }

    public ReadOnlyReactiveProperty<int> QrCodeEccLevelMax { get; }

    public ReactiveProperty<bool> IsQrCodeVersionAuto { get; }

    public ReactiveProperty<bool> IsQrCodeVersionChangeByDrag { get; }

    public ReactiveProperty<int> SymbolSize { get; }

    public ReadOnlyReactiveProperty<int> SymbolSizeMax { get; }

    public ReadOnlyReactiveProperty<int> SymbolSizeMin { get; }

    public ReactiveProperty<bool> IsSymbolSizeAuto { get; }

    public ReactiveProperty<bool> IsSymbolSizeChangeByDrag { get; }

    public ReactiveProperty<int> Pdf417Column { get; }

    public ReactiveProperty<int> Pdf417Row { get; }

    public ReactiveProperty<bool> IsPdf417ColumnAuto { get; }

    public ReactiveProperty<bool> IsPdf417RowAuto { get; }

    public ReadOnlyReactiveProperty<bool> IsPdf417RowEnabled { get; }

    public ReadOnlyReactiveProperty<int> Pdf417EccLevelMax { get; }

    public ReadOnlyReactiveProperty<int> Pdf417ColumnMax { get; }

    /// <summary>
    /// Not bound to the model: it is a fresh ReactiveProperty held only by this view model.
    /// </summary>
    public ReactiveProperty<bool> IsQrCodeEccLevelAuto { get; }

    public ReactiveProperty<bool> IsPdf417EccLevelAuto { get; }

    public ReadOnlyReactiveProperty<bool> IsPdf417EccLevelEnabled { get; }

    public ReadOnlyReactiveProperty<bool> IsMaxiCodeSeparatedDataVisible { get; }


    public ReactiveProperty<bool> IsShowCharactersChecked { get; }

    public ReactiveProperty<bool> IsCharAlignLeftChecked { get; }

    public ReactiveProperty<bool> IsCharAlignCenterChecked { get; }

    public ReactiveProperty<bool> IsCharAlignRightChecked { get; }

    public ReactiveProperty<bool> IsCharAlignJustifyChecked { get; }

    public ReactiveProperty<bool> IsAddBearerBarChecked { get; }

    public ReactiveProperty<bool> IsAddMarginChecked { get; }

    public ReactiveProperty<bool> IsBarcodeWidthEnaled { get; }

    public ReactiveProperty<bool> IsJointChecked { get; }

    public ReactiveProperty<bool> IsJointAuto { get; }

    public ReactiveProperty<bool> IsJointVertical { get; }

    public ReactiveProperty<int> JointCount { get; }

    public ReactiveProperty<int> JointSpace { get; }

    public ReactiveProperty<string> JointMessageID { get; }

    public ReadOnlyReactiveProperty<int> JointCountMax { get; }

    public ReadOnlyReactiveProperty<bool> IsJointEnabled { get; }

    public ReadOnlyReactiveProperty<bool> IsNoteVisible { get; }

    public ReadOnlyReactiveProperty<bool> IsSymbolSizeAutoEnabled { get; }


    public ObservableCollection<LocalizedEnum<DataMatrixMacroId>> DataMatrixMacroList { get; }

    public ReactiveProperty<LocalizedEnum<DataMatrixMacroId>> SelectedDataMatrixMacro { get; }

    /// <summary>
    /// Wrapped with ToPropertyWrapper rather than a ReactiveProperty; the code here does nothing
    /// with it beyond exposing it.
    /// </summary>
    public PropertyWrapper<bool> IsNumberingChecked { get; }

    /// <summary>
    /// The private setters exist because OnNavigatedTo swaps in the numbering model's own
    /// instances; bindings created before then still see the old instances until
    /// RaisePropertyChanged(null) runs.
    /// </summary>
    public ReactiveProperty<int> NumberingCount { get; private set; }

    public ReactiveProperty<int> MaxCopies { get; private set; }

    public ReactiveProperty<bool> NumberingCheckEnable { get; }

    /// <summary>
    /// Filled once in the constructor from the model's list; nothing in this class refreshes it
    /// later.
    /// </summary>
    public ObservableCollectionExtended<int> NumberOfDigitsList { get; }

    /// <summary>
    /// True only while the model's protocol is IMB; ChangeProtocol sets it.
    /// </summary>
    public ReactiveProperty<bool> IsImbBarcode { get; } = new();

    /// <summary>
    /// The view applies this text and caret offset to the data box. Rejected edits send the
    /// rolled-back text with a null sender, while accepted or inserted edits send this view model
    /// as the sender.
    /// </summary>
    public event EventHandler<BarcodeTextChangedEventArgs> BarcodeTextChanged;

    /// <summary>
    /// Forwarded for every selection collection change, including empty ones, before any other
    /// handling in OnSelectedObjectsChanged.
    /// </summary>
    public event EventHandler SelectedBarcodeChanged;

    /// <summary>
    /// Last accepted barcode text. It is the baseline for the no-change check, for
    /// IsAcceptableData's escape rule and for rollback. The text handlers, the BarcodeData
    /// convertBack and ChangeProtocol all update it.
    /// </summary>
    private string _oldData = null;

    /// <summary>
    /// Recomputes the character caption and the digit-count caption for a protocol. The constructor
    /// runs it when the protocol or the start/stop code changes.
    /// </summary>
    private void SetCharactersAndNumberOfDigitsValue(BarcodeProtocol barcodeProtocol)
    {
        Characters.Value = GetCharactersValue(barcodeProtocol);
        // The generic title is set first, so moving away from GS1 composite or IMB restores it.
        NumberOfDigitsTextTitle.Value = Resource.ELblObjPnlBrcdNumberofDigits;

        // For GS1 composite, the linear part's character set comes from the 1D protocol of the
        // selected model. The early return keeps the linear-specific title from being overwritten.
        if (barcodeProtocol == BarcodeProtocol.GS1COMPOSITE)
        {
            var index = _barcodeProperty.BarcodeModelIndex;
            var modelType = _barcodeProperty.BarcodeModels[index];
            var linearProtocol = BarcodeEnumUtil.Get1DBarcodeProtocol(modelType);
            LinearCharacters.Value = GetCharactersValue(linearProtocol);
            NumberOfDigitsTextTitle.Value = Resource.ELblObjPnlBrcdNumberOfLinearBarcode;
            return;
        }
        if (barcodeProtocol == BarcodeProtocol.IMB)
            NumberOfDigitsTextTitle.Value = Resource.ELblObjPnlBrcdZIPCodeCharacters;
    }

    /// <summary>
    /// Builds the character caption. Any non-manual start/stop selection wins first, for every
    /// protocol. Next comes CODE128 with a numbers-only model, and otherwise the protocol's own
    /// character kind.
    /// </summary>
    private string GetCharactersValue(BarcodeProtocol barcodeProtocol)
    {
        var overview = new BarcodeProtocolOverview(barcodeProtocol);
        // The null check matters because this can run before SelectedStartStopCode is created.
        // With a preset start/stop code, every occurrence of the literal "A-D" is removed from the
        // character-kind text.
        if (SelectedStartStopCode != null && SelectedStartStopCode.Value.ModelValue != CodaBarStartStopCodeId.Manual)
            return Resource.ELblObjPnlBrcdChar + " " + overview.CharKind.Replace("A-D", "");
        // The model is looked up at SelectedModelListIndex, so that index has to be within
        // BarcodeModels when the protocol is CODE128.
        if (barcodeProtocol == BarcodeProtocol.CODE128
            && BarcodeEnumUtil.OnlyNumberSupportedModel(_barcodeProperty.BarcodeModels[SelectedModelListIndex.Value]))
            return Resource.ELblObjPnlBrcdChar + " " + Resource.DlgBrcd09;
        return Resource.ELblObjPnlBrcdChar + " " + overview.CharKind;
    }

    /// <summary>
    /// True when every selected barcode object uses a protocol this model supports. Because LINQ
    /// All returns true on an empty sequence, a selection with no barcodes also yields true.
    /// </summary>
    public bool SelectedObjectIsSupported()
    {
        return _lbxObjectHandler.GetSelectedPtObjs()
                                .OfType<IBarcodeObj>()
                                .All(x => _barcodeProperty.SupportedProtocols.Contains(x.GetBarcodeProperty().Protocol));
    }

    /// <summary>
    /// Sets the smallest allowed bar width from the current printer's horizontal resolution. When
    /// the printer is not available, BarcodeMinWidth keeps its previous value, which starts at 0.
    /// </summary>
    private void SetBarcodeMinWidthValue()
    {
        if (!_printerFactoryService.Get(_lbxObjectHandler.Lbx.CurrentPrinterName).IsAvailableNow())
            return;
        
        // The print settings object is disposed at the end of the method by the using declaration.
        using var printSettings = _printerFactoryService.Get(_lbxObjectHandler.Lbx.CurrentPrinterName).GetPrintSettings();
        BarcodeMinWidth.Value = (int)BarcodeEnumUtil.GetMinBarcodeWidth((int)printSettings.XResolution);
    }

    /// <summary>
    /// On a printer switch, the minimum width is recomputed before the model refreshes, so the
    /// refresh sees the new limit.
    /// </summary>
    private void PrinterChangedEventHandler(object sender, PrinterChangedEventArgs e)
    {
        SetBarcodeMinWidthValue();
        _barcodeProperty.UpdateProperties();
    }

    /// <summary>
    /// Shared handler for both selection collections and for text selection changes. Senders of any
    /// other type are ignored entirely.
    /// </summary>
    private void OnSelectedObjectsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (sender is not ObservableCollection<IPtObj> observableCollection)
            return;
        SelectedBarcodeChanged?.Invoke(sender, e);

        // An empty selection stops here, so the enable flags and command state keep their last
        // values.
        if (observableCollection.Count == 0)
            return;

        UpdateEnabled();
        // The width control is enabled only while no table cells are selected.
        IsBarcodeWidthEnaled.Value = _lbxObjectHandler.SelectedCells.Count == 0;

        // Re-evaluates IsCustomCommandEnabled, because the newly selected object may have
        // different instore-code settings.
        InstoreCodeSettingCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// CanExecute for the instore-code command. It returns false with no barcode selected and true
    /// when the file has no transfer script or the script has no custom command for this object.
    /// Otherwise it is true only when the settings can be rebuilt from the script.
    /// </summary>
    private bool IsCustomCommandEnabled()
    {
        var barcodeObj = _lbxObjectHandler?.GetSelectedPtObjs().OfType<IBarcodeObj>().FirstOrDefault();
        if (barcodeObj == null)
            return false;

        var transferScript = _lbxObjectHandler?.Lbx.GetSummaryInformation().TransferScript;
        // The check matches the script by the object's name, so objects with other names do not
        // affect each other's result.
        if (string.IsNullOrEmpty(transferScript) || !FeatherScriptUtil.IsCustomCommandSet(barcodeObj.ObjectName, transferScript))
            return true;

        // インストアコードの情報が復元できたら、有効にする
        return FeatherScriptUtil.RestoreInstorecodeSettingsFromFeatherScript(_lbxObjectHandler, barcodeObj, transferScript,
                    barcodeObj.GetBarcodeProperty().Protocol == BarcodeProtocol.EAN13) != null;
    }

    /// <summary>
    /// Input passes when the model accepts its format, or when the model's escape rule allows it
    /// compared with the last accepted text in _oldData.
    /// </summary>
    private bool IsAcceptableData(string data)
    {
        return _barcodeProperty.ValidDataFormat(data, true) || _barcodeProperty.IsEscapingFromInvalidData(data, _oldData);
    }

    /// <summary>
    /// Records the text as it was before the keystroke, so TextChanged can compare against it and
    /// roll back to it.
    /// </summary>
    public void BarcodeDataTextBox_PreviewTextInput()
    {
        _oldData = BarcodeData.Value;
    }

    /// <summary>
    /// Validates each text change and either commits it to BarcodeData or restores _oldData. A text
    /// equal to _oldData, such as the one just pushed back through BarcodeTextChanged, is ignored.
    /// </summary>
    public void BarcodeDataTextBox_TextChanged(BarcodeTextBoxChangedEventArgs e)
    {
        if (e.Text == _oldData)
        {
            return;// 文字列に変更がなかったら処理しない
        }

        // MaxiCodeのデータ部を取り出し、データ部を大文字に変換する
        if (IsMaxiCodeSeparatedDataVisible.Value && e.Text.Split(',').Length > 1)
        {
            var dataSplitTemp = e.Text.Split(',');
            // Only the first comma-separated field is uppercased, and the other fields are kept as
            // typed. For example, "ab1,x,y" becomes "AB1,x,y".
            string[] dataSplitToUpperCase = [dataSplitTemp[0].ToUpper(), .. dataSplitTemp.Skip(1)];// have to convert array
            var upperData = string.Join(",", dataSplitToUpperCase);

            // Validation runs on the uppercased text, because that is what would be stored.
            if (!IsAcceptableData(upperData))
            {
                var offset = e.Offset;
                // When any selected object is database-merged, trimming is skipped, so the
                // rollback uses the unchanged _oldData and the caret stays at e.Offset.
                if (!_lbxObjectHandler.SelectedObjects.Any(x => x.IsDbMerge))
                {
                    // ドラッグなどで一度に複数文字変更されていた際、1文字入力ごとに処理を行う
                    (_oldData, offset) = _barcodeProperty.RemoveOverData(e.Text, _oldData, e.Offset, e.RemovedLength, e.AddedLength);
                }

                // Undoの回数を減らすため、RaisePropertyChangedではなく、プロパティのValueを直接してセットしている
                BarcodeData.Value = _oldData;
                // テキストボックスのバインディングを1つにできないため、
                // 変更したプロパティと異なるプロパティのValueを編集することでViewのオフセットを調整している
                BarcodeTextChanged?.Invoke(null, new BarcodeTextChangedEventArgs(_oldData, offset, 0));
                return;
            }

            // Because the stored text can differ from what was typed, the caret is placed after
            // the inserted characters: offset plus added length.
            BarcodeData.Value = upperData;
            // マルチコードのデータ部を大文字に変換した際のカーソル位置の調整
            // オフセットを移動させないと、テキストをすべて消した後に入力できなくなることがある
            BarcodeTextChanged?.Invoke(this, new BarcodeTextChangedEventArgs(upperData, e.Offset + e.AddedLength, 0));

            // NumberingのMaxNumberをここで調整する
            // (20文字、Numbering(MaxNumber=134)のLbxからMaxiCodeNumber以外のモデルに変えて、MaxNumber=134のまま20文字を変更しようとすると、ここで対応しないとエラー発生してしまう)
            _barcodeProperty.UpdateMaxNumOfNumbering();

            // Read back from BarcodeData rather than upperData, so that _oldData matches whatever
            // the binding's converter produced.
            _oldData = BarcodeData.Value;
            return;
        }

        // Same reject path as the MaxiCode branch, applied to the text exactly as typed.
        if (!IsAcceptableData(e.Text))
        {
            var offset = e.Offset;
            // RemoveOverData returns both the trimmed text and the caret offset to report. Both
            // replace the rollback baseline and the event's offset.
            if (!_lbxObjectHandler.SelectedObjects.Any(x => x.IsDbMerge))
            {
                // ドラッグなどで一度に複数文字変更されていた際、1文字入力ごとに処理を行う
                (_oldData, offset) = _barcodeProperty.RemoveOverData(e.Text, _oldData, e.Offset, e.RemovedLength, e.AddedLength);
            }

            // Undoの回数を減らすため、RaisePropertyChangedではなく、プロパティのValueを直接してセットしている
            BarcodeData.Value = _oldData;
            // テキストボックスのバインディングを1つにできないため、
            // 変更したプロパティと異なるプロパティのValueを編集することでViewのオフセットを調整している
            BarcodeTextChanged?.Invoke(null, new BarcodeTextChangedEventArgs(_oldData, offset, 0));
            return;
        }
        // Setting Value goes through the convertBack in the constructor, which checks the text
        // again and may uppercase it for CODE39 or CODABAR.
        BarcodeData.Value = e.Text;

        // NumberingのMaxNumberをここで調整する
        // (20文字、Numbering(MaxNumber=134)のLbxからMaxiCodeNumber以外のモデルに変えて、MaxNumber=134のまま20文字を変更しようとすると、ここで対応しないとエラー発生してしまう)
        _barcodeProperty.UpdateMaxNumOfNumbering();

        // Taken from BarcodeData after the converter ran, so the next comparison uses the stored
        // form, for example "ABC" rather than "abc".
        _oldData = BarcodeData.Value;
    }

    /// <summary>
    /// Passes the caret and selection to the model. ControlCodeCommand later reads them back as
    /// SelectedStart and SelectedLength to place inserted codes.
    /// </summary>
    public void BarcodeDataTextBox_SelectionChanged(int selectedStart, int selectedLength)
    {
        _barcodeProperty.SelectionChanged(selectedStart, selectedLength);
    }

    /// <summary>
    /// Rebuilds ModelList from the model's BarcodeModels. The work is queued on the UI dispatcher
    /// at Loaded priority, so it runs after the collection change has finished.
    /// </summary>
    private void ModelsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            // ObservableCollectionの変更通知の間での再代入の場合、change時は
            // 変更前と変更後のみ要素が異なり変更後以外の要素が残されたままになることが
            // 通常の再代入様式よりある。RemoveやClearの後のAddの場合、保険がないと取り除かれることがないので、
            // Clearしてからバインド元を追加している。
            // ただ、本機能については、通常の再代入時もClearしておいていい。
            if (ModelList.Select(x => x.ModelValue).SequenceEqual(_barcodeProperty.BarcodeModels))
                return;
            ModelList.ClearAndAddRange(LocalizedEnum.CreateList(_barcodeProperty.BarcodeModels));
            // The index is set again after the rebuild, because clearing the list can leave the
            // combo box without a selection.
            SelectedModelListIndex.Value = _barcodeProperty.BarcodeModelIndex;
        }, DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Connects this view model to the shared models passed as navigation parameters, hooks events
    /// that are undone through _disposables, and then notifies every property.
    /// </summary>
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The base call runs first; the code below reads _lbxObjectHandler from the base class as
        // well as the local parameter.
        base.OnNavigatedTo(navigationContext);
        _numberingProperty = navigationContext.Parameters["NumberingProperty"] as NumberingProperty;

        if (navigationContext.Parameters["LbxObjectHandler"] is ILbxObjectHandler lbxObjectHandler)
        {
            // Assumes a NumberingProperty was passed along with the handler; these reads go
            // through _numberingProperty without a null check.
            NumberingCount = _numberingProperty.NumberingCount;
            MaxCopies = _numberingProperty.MaxCopies;
            SetBarcodeMinWidthValue();
            _barcodeProperty.SubscribeSelectedObjectChanged(lbxObjectHandler);
            // Both plain selections and selections inside tables go to the same handler.
            lbxObjectHandler.SelectedObjects.CollectionChanged += OnSelectedObjectsChanged;
            lbxObjectHandler.SelectedObjsInTable.CollectionChanged += OnSelectedObjectsChanged;
            // A text selection change runs the selection handler with the current objects and null
            // arguments, then refreshes the model.
            _lbxObjectHandler.SelectedTextChanged.Subscribe(x =>
            {
                OnSelectedObjectsChanged(_lbxObjectHandler.GetSelectedPtObjs(), null);
                _barcodeProperty.UpdateProperties();
            }).AddTo(_disposables);

            lbxObjectHandler.PrinterChanged += PrinterChangedEventHandler;
            // Event handlers are not covered by AddTo, so one disposable removes all three
            // subscriptions together.
            _disposables.Add(Disposable.Create(() =>
            {
                lbxObjectHandler.SelectedObjects.CollectionChanged -= OnSelectedObjectsChanged;
                lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= OnSelectedObjectsChanged;
                lbxObjectHandler.PrinterChanged -= PrinterChangedEventHandler;
            }));

            _lbxObjectHandler.DatabaseData.Subscribe(data =>
            {
                // The only case handled is data with no columns. Enablement is recomputed, and for
                // an instore-code input method the command's state is refreshed.
                if (data.Columns.Count == 0)
                {
                    UpdateEnabled();
                    if (SelectedInputMethod?.Value.ModelValue == ObjectInputMethodId.InstoreCode)
                        InstoreCodeSettingCommand.RaiseCanExecuteChanged();
                }
            }).AddTo(_disposables);

            // The initial support flag comes from the file's model name; the printer event in the
            // constructor updates it later.
            IsCustomCommandSupported.Value = PrinterUtil.IsCustomCommandSupportedPrinter(lbxObjectHandler.Lbx.CurrentModelName);
            DataText.Value = IsCustomCommandSupported.Value ? Resource.ELblObjPnlBrcdDataInput : Resource.ELblObjPnlBrcdData;
        }

        if (navigationContext.Parameters["UndoManager"] is IUndoManager undoManager)
        {
            _barcodeProperty.SetUndoManager(undoManager);
        }

        if (navigationContext.Parameters["MergeFieldProperty"] is MergeFieldProperty mergeFieldProperty)
        {
            _mergeFieldProperty = mergeFieldProperty;
            // These assignments replace the instances bound so far; RaisePropertyChanged(null) at
            // the end makes the view rebind to them.
            MergeFieldList = _mergeFieldProperty.MergeFieldList;
            IsMergeFieldEnabled = _mergeFieldProperty.IsMergeFieldEnabled;
            IsMergeFieldVisible = _mergeFieldProperty.IsMergeFieldVisible;

            // Two-way bound to the merge-field model. The subscription below fires once
            // immediately with the current index and then on each change.
            SelectedMergeFieldIndex = _mergeFieldProperty.ToReactivePropertyAsSynchronized(x => x.SelectedMergeFieldIndex).AddTo(_disposables);

            SelectedMergeFieldIndex.Subscribe(x =>
            {
                // Acts only when a handler exists and at least one barcode is selected. Otherwise
                // the index changes without any refresh.
                if (_lbxObjectHandler != null)
                {
                    if (_lbxObjectHandler.GetSelectedPtObjs().OfType<IBarcodeObj>().Any())
                    {
                        UpdateEnabled();
                        _barcodeProperty.UpdateProperties();
                        // 手入力に戻した時は、カーソル位置にあるMFフィールドIDが残らないように更新する
                        if (x == 0 && IsTextBoxEnabled.Value)
                        {
                            _barcodeProperty.UpdateBarcodeDataWhenSeparated();
                        }
                    }
                }
            }).AddTo(_disposables);
        }

        if (navigationContext.Parameters["InputMethodProperty"] is InputMethodProperty inputMethodProperty)
        {
            _inputMethodProperty = inputMethodProperty;
            InputDataMethodList = _inputMethodProperty.InputDataMethodList;
            // Changing the input method refreshes enablement and the model. Instore code also
            // refreshes the command's state.
            SelectedInputMethod = _inputMethodProperty.ToReactivePropertyAsSynchronized(x => x.SelectedInputMethod).AddTo(_disposables);

            // 入力内容種別の変更時に、表示を切り替える
            SelectedInputMethod.Subscribe(p =>
            {
                if (_lbxObjectHandler != null)
                {
                    UpdateEnabled();
                    _barcodeProperty.UpdateProperties();
                }

                // The null-conditional check covers a null selection, which does not refresh the
                // command.
                if (p?.ModelValue == ObjectInputMethodId.InstoreCode)
                    InstoreCodeSettingCommand.RaiseCanExecuteChanged();
            }).AddTo(_disposables);

            IsInputMethodEnabled = _inputMethodProperty.IsInputMethodEnabled;
            DatabaseFieldList = _inputMethodProperty.DatabaseFieldList;

            SelectedDatabaseFieldIndex = _inputMethodProperty.ToReactivePropertyAsSynchronized(x => x.SelectedDatabaseFieldIndex).AddTo(_disposables);
            IsDatabaseFieldVisible = _inputMethodProperty.IsDatabaseFieldVisible;

            IsInstoreCodeVisible = _inputMethodProperty.IsInstoreCodeVisible;

            IsBarcodeDataTextBoxVisible = _inputMethodProperty.IsBarcodeDataTextBoxVisible;
        }

        // Both values are used later by OpenInstoreCodeSetting. The as casts leave them null when
        // the parameters are missing.
        _lbxFileOperator = navigationContext.Parameters["LbxFileOperator"] as LbxFileOperator;
        _jobName = navigationContext.Parameters["DefaultJobName"] as string;
        // A null property name notifies every property, so bindings pick up the instances replaced
        // above.
        RaisePropertyChanged(null);
    }

    /// <summary>
    /// Builds every binding against the model. Order matters, because several subscriptions fire
    /// immediately and read properties created earlier.
    /// </summary>
    public BarcodePropertyViewModel(IDialogService dialogService, PtBarcodeObjectProperty barcodeProperty, IPrinterFactoryService printerFactoryService, IEventAggregator eventAggregator)
    {
        _barcodeProperty = barcodeProperty;
        _printerFactoryService = printerFactoryService;

        // Opens the instore-code dialog with the handler, file path and job name captured at call
        // time. There is no result callback.
        void OpenInstoreCodeSetting()
        {
            var p = new DialogParameters
            {
                { "lbxObjectHandler", _lbxObjectHandler },
                { "currentLbxfilePath", _lbxFileOperator.CurrentLbxfilePath },
                { "jobName", _jobName }
            };

            dialogService.ShowDialog("InstoreCodeView", p, null);
        }
        // Runs for every protocol value, including the current one when the subscription is first
        // made. It resyncs _oldData to the model's data, so the first edit under the new protocol
        // compares against the right text.
        void ChangeProtocol(BarcodeProtocol x)
        {
            ControlSwitcher.TargetProtocol = x;
            _oldData = _barcodeProperty.BarcodeData;
            IsImbBarcode.Value = x == BarcodeProtocol.IMB;
        }
        // Shows the protocol picker with an overview for each supported protocol, preselecting the
        // current protocol's position in that list.
        void OpenProtocolDialog()
        {
            var overviews = _barcodeProperty.SupportedProtocols.Select(protocol => new BarcodeProtocolOverview(protocol));
            var index = _barcodeProperty.Protocol;
            var selectedProtocol = _barcodeProperty.SupportedProtocols.IndexOf(index);

            DialogParameters d = new()
            {
                { "BarcodeProtocolOverviewList", overviews },
                { "SelectedProtocolIndex", selectedProtocol }
            };

            dialogService.ShowDialog("BarcodeProtocolView", d, result =>
            {
                // A dialog closed without a selection returns no index, or -1 when confirmed with
                // nothing selected, and changes nothing.
                if (result.Parameters.TryGetValue("SelectedProtocolIndex", out int x) && x >= 0)
                {
                    // Setting Protocol notifies the model's observers, which update the control
                    // switcher, the captions and _oldData.
                    _barcodeProperty.Protocol = _barcodeProperty.SupportedProtocols[x];

                    // テキスト属性へのアクセスを行う前に更新しておく必要がある。
                    _inputMethodProperty?.UpdateProperties();
                }
            });

        }

        // Enablement comes from IsCustomCommandEnabled and is re-queried through
        // RaiseCanExecuteChanged at several points.
        InstoreCodeSettingCommand = new DelegateCommand(OpenInstoreCodeSetting, IsCustomCommandEnabled);
        NumberingCheckEnable = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.NumberingCheckEnable).AddTo(_disposables);

        // Seeded from the current models; ModelsChanged keeps it in step afterwards.
        ModelList = new ObservableCollectionExtended<LocalizedEnum<AllBarcodesModelId>>(LocalizedEnum.CreateList(_barcodeProperty.BarcodeModels));
        ModelList.ClearAndAddRange(LocalizedEnum.CreateList(_barcodeProperty.BarcodeModels));
        // The unsubscription is added to _disposables, so the handler is removed together with the
        // other bindings.
        _barcodeProperty.BarcodeModels.CollectionChanged += ModelsChanged;
        _disposables.Add(Disposable.Create(() =>
            _barcodeProperty.BarcodeModels.CollectionChanged -= ModelsChanged));

        SelectedModelListIndex = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.BarcodeModelIndex).AddTo(_disposables);
        // The display name is derived from the model's Protocol value and updates whenever it
        // changes.
        ProtocolName = _barcodeProperty.ObserveProperty(x => x.Protocol).Select(BarcodeProtocolNameUtil.DisplayName).ToReadOnlyReactiveProperty().AddTo(_disposables);
        ProtocolChangeCommand = new DelegateCommand(OpenProtocolDialog);

        // Created before the Protocol subscription below, because that subscription runs
        // ChangeProtocol right away and writes to ControlSwitcher.
        ControlSwitcher = new();
        _barcodeProperty.ObserveProperty(x => x.Protocol).Subscribe(ChangeProtocol).AddTo(_disposables);
        IsShowCharactersChecked = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsShowChar).AddTo(_disposables);
        // Each alignment flag is derived one way from BarcodeAlign, so exactly one of them is true
        // for any one of the four values.
        IsCharAlignLeftChecked = _barcodeProperty.ObserveProperty(x => x.BarcodeAlign).Select(x => x == BarcodeAlignId.Left).ToReactiveProperty().AddTo(_disposables);
        IsCharAlignCenterChecked = _barcodeProperty.ObserveProperty(x => x.BarcodeAlign).Select(x => x == BarcodeAlignId.Center).ToReactiveProperty().AddTo(_disposables);
        IsCharAlignRightChecked = _barcodeProperty.ObserveProperty(x => x.BarcodeAlign).Select(x => x == BarcodeAlignId.Right).ToReactiveProperty().AddTo(_disposables);
        IsCharAlignJustifyChecked = _barcodeProperty.ObserveProperty(x => x.BarcodeAlign).Select(x => x == BarcodeAlignId.Justify).ToReactiveProperty().AddTo(_disposables);
        IsAddBearerBarChecked = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsShowBearerBar).AddTo(_disposables);
        IsAddMarginChecked = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsAddMargin).AddTo(_disposables);


        // Only a true value writes back. Checking Center sets BarcodeAlign to Center, which pushes
        // false to the other three, and those false values write nothing.
        IsCharAlignLeftChecked.Subscribe(a =>
            {
                if (a)
                {
                    _barcodeProperty.BarcodeAlign = BarcodeAlignId.Left;
                }
            }).AddTo(_disposables);
        IsCharAlignCenterChecked.Subscribe(a =>
            {
                if (a)
                {
                    _barcodeProperty.BarcodeAlign = BarcodeAlignId.Center;
                }
            }).AddTo(_disposables);
        IsCharAlignRightChecked.Subscribe(a =>
            {
                if (a)
                {
                    _barcodeProperty.BarcodeAlign = BarcodeAlignId.Right;
                }
            }).AddTo(_disposables);
        IsCharAlignJustifyChecked.Subscribe(a =>
            {
                if (a)
                {
                    _barcodeProperty.BarcodeAlign = BarcodeAlignId.Justify;
                }
            }).AddTo(_disposables);

        IsEqualizeBarChecked = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.EqualizeBar).AddTo(_disposables);

        // These enable flags are read-only mirrors of the model. Each one calls FocusView when it
        // changes.
        IsTextBoxInputMethodEnabled = _barcodeProperty.ObserveProperty(x => x.IsTextBoxInputMethodEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsInputNumberOfDigitsEnabled = _barcodeProperty.ObserveProperty(x => x.IsInputNumberOfDigitsEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsZipDigitsEnable = _barcodeProperty.ObserveProperty(x => x.IsZipDigitsEnable).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsFixedNumberOfDigits = _barcodeProperty.ObserveProperty(x => x.IsFixedNumberOfDigits).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsZipAutoDigitsEnable = _barcodeProperty.ObserveProperty(x => x.IsZipAutoDigitsEnable).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsAutoDigits = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsAutoDigits).AddTo(_disposables);
        MaxInputNumberOfDigits = _barcodeProperty.ObserveProperty(x => x.MaxInputNumberOfDigits).ToReadOnlyReactiveProperty().AddTo(_disposables);
        MinInputNumberOfDigits = _barcodeProperty.ObserveProperty(x => x.MinInputNumberOfDigits).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsFillZeroEnabled = _barcodeProperty.ObserveProperty(x => x.IsFillZeroEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsCheckDigitEnabled = _barcodeProperty.ObserveProperty(x => x.IsCheckDigitEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);

        // Because ObserveProperty pushes the current value, each of these subscriptions also calls
        // FocusView once during construction.
        IsTextBoxInputMethodEnabled.Subscribe(x => FocusView()).AddTo(_disposables);
        IsInputNumberOfDigitsEnabled.Subscribe(x => FocusView()).AddTo(_disposables);
        IsZipDigitsEnable.Subscribe(x => FocusView()).AddTo(_disposables);
        IsFixedNumberOfDigits.Subscribe(x => FocusView()).AddTo(_disposables);
        IsZipAutoDigitsEnable.Subscribe(x => FocusView()).AddTo(_disposables);
        IsFillZeroEnabled.Subscribe(x => FocusView()).AddTo(_disposables);
        IsCheckDigitEnabled.Subscribe(x => FocusView()).AddTo(_disposables);

        IsTextBoxEnabled.Subscribe(x => FocusView()).AddTo(_disposables);

        // Caption properties are created here, before the Protocol and start/stop subscriptions
        // further down run SetCharactersAndNumberOfDigitsValue and write to them.
        NumberOfDigitsTextTitle = new ReactiveProperty<string>().AddTo(_disposables);

        NumberOfDigits = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.NumberOfDigits).AddTo(_disposables);
        NumberOfZipDigits = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.NumberOfZipDigits).AddTo(_disposables);
        IsFillZero = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsFillZero).AddTo(_disposables);
        IsCheckDigit = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsCheckDigit).AddTo(_disposables);
        Characters = new ReactiveProperty<string>().AddTo(_disposables);
        LinearCharacters = new ReactiveProperty<string>().AddTo(_disposables);

        // The model-to-view conversion uppercases CODE39 and CODABAR data; for example, stored
        // "ab" is shown as "AB".
        BarcodeData = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.BarcodeData, convert: x =>
                            {
                                return _barcodeProperty.Protocol == BarcodeProtocol.CODE39 || _barcodeProperty.Protocol == BarcodeProtocol.CODABAR ?
                                       x?.ToUpper() : x;
                            },
                            convertBack: x =>
                            {
                                // Accepted text is uppercased for CODE39 and CODABAR and becomes
                                // the new _oldData.
                                if (IsAcceptableData(x))
                                {
                                    var upperValue = _barcodeProperty.Protocol == BarcodeProtocol.CODE39 || _barcodeProperty.Protocol == BarcodeProtocol.CODABAR ?
                                                     x.ToUpper() : x;
                                    _oldData = upperValue;
                                    return upperValue;
                                }
                                // Rejected text is not written. The model receives the last
                                // accepted value instead.
                                return _oldData;
                            }).AddTo(_disposables);

        // The split-data properties have no change events of their own, so they are notified
        // whenever the combined BarcodeData changes.
        _barcodeProperty.ObserveProperty(x => x.BarcodeData).Subscribe(x =>
        {
            if (_barcodeProperty.Protocol == BarcodeProtocol.GS1COMPOSITE)
            {
                RaisePropertyChanged(nameof(LinearData));
                RaisePropertyChanged(nameof(CompositeData));
                return;
            }
            if (_barcodeProperty.Protocol == BarcodeProtocol.MAXICODE)
            {
                RaisePropertyChanged(nameof(PostCodeData));
                RaisePropertyChanged(nameof(CountryCodeData));
                RaisePropertyChanged(nameof(ServiceClassData));
                RaisePropertyChanged(nameof(MaxiCodeData));
            }
        }).AddTo(_disposables);

        // Shares the model's collection instance rather than a copy.
        ControlCodes = _barcodeProperty.ControlCodes;

        // Replaces the current selection with the control code's visible form and validates the
        // result. A valid result is only sent to the view through BarcodeTextChanged and is not
        // written to BarcodeData here.
        ControlCodeCommand = new DelegateCommand<object>(x =>
        {
            if (x is BarcodeControlCode code)
            {
                var controlCode = ControlCodeConverter.ConvertToVisibleString(code);

                var startIndex = _barcodeProperty.SelectedStart;
                var selectLength = _barcodeProperty.SelectedLength;
                // Example: with data "ABCDEFG", start 3 and length 2, "DE" is removed and the code
                // is inserted at 3; the caret is reported at 4.
                var data = BarcodeData.Value;
                data = data.Remove(startIndex, selectLength)
                                .Insert(startIndex, controlCode);

                // An invalid result raises nothing, so the text box stays unchanged.
                if (_barcodeProperty.ValidDataFormat(data, true))
                {
                    BarcodeTextChanged?.Invoke(this, new BarcodeTextChangedEventArgs(data, startIndex + 1, 0));
                }

            }
        });

        // Plain two-way bindings to the model's data-processing flags. IsAddFNC1 maps to
        // DataMatrixAddFNC1.
        IsAdd01OnHead = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsAdd01OnHead).AddTo(_disposables);
        IsAddFNC1 = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.DataMatrixAddFNC1).AddTo(_disposables);

        IsRemoveParenthese = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemoveParenthese).AddTo(_disposables);
        IsRemoveCharacter = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemoveCharacter).AddTo(_disposables);
        IsRemoveComma = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemoveComma).AddTo(_disposables);
        IsRemovePeriod = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemovePeriod).AddTo(_disposables);
        IsRemoveSpace = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemoveSpace).AddTo(_disposables);
        IsRemoveHyphen = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemoveHyphen).AddTo(_disposables);
        IsRemoveReturn = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemoveReturn).AddTo(_disposables);
        IsRemoveCustom = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsRemoveCustom).AddTo(_disposables);
        RemoveCustomCharacter = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.RemoveCustomCharacter).AddTo(_disposables);
        // 削除ボタンが押される想定がないので、値が更新されたときのみ通知する
        void SetBarcodeTextChangedEvent(bool a)
        {
            // The flag value is ignored. The current text and the model's selection are sent again
            // so the view can refresh the display.
            BarcodeTextChanged?.Invoke(null, new BarcodeTextChangedEventArgs(BarcodeData.Value, _barcodeProperty.SelectedStart, _barcodeProperty.SelectedLength));
        }
        // Each subscription also fires once when it is made, so BarcodeData has to exist before
        // this point.
        IsRemoveParenthese.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);
        IsRemoveCharacter.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);
        IsRemoveComma.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);
        IsRemovePeriod.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);
        IsRemoveSpace.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);
        IsRemoveHyphen.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);
        IsRemoveReturn.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);
        IsRemoveCustom.Subscribe(SetBarcodeTextChangedEvent).AddTo(_disposables);

        // Not bound to the model. SetBarcodeMinWidthValue fills it from the printer resolution.
        BarcodeMinWidth = new ReactiveProperty<int>().AddTo(_disposables);
        BarcodeMaxWidth = _barcodeProperty.ObserveProperty(x => x.BarcodeMaxWidth).Select(x => (int)x).ToReadOnlyReactiveProperty().AddTo(_disposables);

        // Exposed as an int for the slider and stored as BarcodeWidthId through
        // EnumUtil.ToEnumOrZero.
        BarcodeWidth = _barcodeProperty.ToReactivePropertyAsSynchronized(
                        x => x.BarcodeWidth,
                        convert: x => (int)x,
                        convertBack: x => EnumUtil.ToEnumOrZero<BarcodeWidthId>(x)).AddTo(_disposables);
        BarcodeWidthText = _barcodeProperty.ObserveProperty(x => x.BarcodeWidth).Select(x => ResourceUtil.ToUIString(x)).ToReadOnlyReactiveProperty().AddTo(_disposables);

        Gs1Pdf417Ratio = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.Gs1Pdf417Ratio).AddTo(_disposables);
        // The label is taken from BarcodeWidthId one below the ratio. For example, a ratio of 3
        // shows the text for width value 2.
        Gs1Pdf417RatioText = Gs1Pdf417Ratio.Select(x => ResourceUtil.ToUIString(EnumUtil.ToEnumOrZero<BarcodeWidthId>(x - 1))).ToReadOnlyReactiveProperty().AddTo(_disposables);

        ExpandingColumnNumber = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.ExpandingColumnNumber).AddTo(_disposables);
        SelectedBarcodeBarRatio = _barcodeProperty.ToReactivePropertyAsSynchronized(
                                    x => x.BarcodeRatio,
                                    convert: x => (int)x,
                                    convertBack: x => EnumUtil.ToEnumOrZero<BarcodeRatioId>(x)).AddTo(_disposables);
        QrCodeEccLevel = _barcodeProperty.ToReactivePropertyAsSynchronized(
                            x => x.QRCodeEccLevel,
                            convert: x => (int)x,
                            convertBack: x => EnumUtil.ToEnumOrZero<QRCodeEccLevelId>(x)).AddTo(_disposables);
        QrCodeEccLevelText = _barcodeProperty.ObserveProperty(x => x.QRCodeEccLevel).Select(x => ResourceUtil.ToUIString(x)).ToReadOnlyReactiveProperty().AddTo(_disposables);
        Pdf417EccLevel = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.Pdf417EccLevel).AddTo(_disposables);
        // The label is just the integer level as a string.
        Pdf417EccLevelText = Pdf417EccLevel.Select(x => x.ToString()).ToReadOnlyReactiveProperty().AddTo(_disposables);
        AztecCodeEccLevel = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.AztecCodeEccLevel).AddTo(_disposables);

        CellSizeList = new ObservableCollection<LocalizedEnum<BarcodeCellSizeId>>(LocalizedEnum.CreateList<BarcodeCellSizeId>());
        // Model-to-view looks up the matching entry in CellSizeList, and view-to-model stores that
        // entry's ModelValue.
        SelectedCellSize = _barcodeProperty.ToReactivePropertyAsSynchronized(
                            x => x.CellSize, convert: x => LocalizedEnum.From(CellSizeList, x),
                            convertBack: x => x.ModelValue).AddTo(_disposables);

        MbcsPageNumberList = new ObservableCollection<LocalizedEnum<MbcsPageNumberId>>(LocalizedEnum.CreateList<MbcsPageNumberId>());
        SelectedMbcsPageNumber = _barcodeProperty.ToReactivePropertyAsSynchronized(
                                x => x.MbcsPageNumber, convert: x => LocalizedEnum.From(MbcsPageNumberList, x),
                                convertBack: x => x.ModelValue).AddTo(_disposables);

        StartStopCodeList = new ObservableCollection<LocalizedEnum<CodaBarStartStopCodeId>>(LocalizedEnum.CreateList<CodaBarStartStopCodeId>());
        SelectedStartStopCode = _barcodeProperty.ToReactivePropertyAsSynchronized(
                                x => x.StartStopCode, convert: x => LocalizedEnum.From(StartStopCodeList, x),
                                convertBack: x => x.ModelValue).AddTo(_disposables);

        // Runs at once, and again on each change, because a preset start/stop code changes the
        // character caption.
        SelectedStartStopCode.Subscribe(x => SetCharactersAndNumberOfDigitsValue(_barcodeProperty.Protocol)).AddTo(_disposables);
        // The captions also follow the protocol, which the model raises for each barcode it loads.
        _barcodeProperty.ObserveProperty(x => x.Protocol).Subscribe(SetCharactersAndNumberOfDigitsValue).AddTo(_disposables);

        // QR, symbol-size and PDF417 settings are two-way bound, while their limits and enable
        // flags are read-only mirrors of the model.
        QrCodeVersion = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.QrCodeVersion).AddTo(_disposables);
        QrCodeVersionMax = _barcodeProperty.ObserveProperty(x => x.QrCodeVersionMax).ToReadOnlyReactiveProperty().AddTo(_disposables);
        QrCodeEccLevelMax = _barcodeProperty.ObserveProperty(x => x.QrCodeEccLevelMax).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsQrCodeVersionAuto = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsQrCodeVersionAuto).AddTo(_disposables);
        IsQrCodeVersionChangeByDrag = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsQrCodeVersionChangeByDrag).AddTo(_disposables);

        SymbolSize = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.SymbolSize).AddTo(_disposables);
        SymbolSizeMax = _barcodeProperty.ObserveProperty(x => x.SymbolSizeMax).ToReadOnlyReactiveProperty().AddTo(_disposables);
        SymbolSizeMin = _barcodeProperty.ObserveProperty(x => x.SymbolSizeMin).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsSymbolSizeAuto = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsSymbolSizeAuto).AddTo(_disposables);
        IsSymbolSizeChangeByDrag = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsSymbolSizeChangeByDrag).AddTo(_disposables);

        Pdf417Column = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.Pdf417Column).AddTo(_disposables);
        Pdf417Row = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.Pdf417Row).AddTo(_disposables);
        IsPdf417ColumnAuto = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsPdf417ColumnAuto).AddTo(_disposables);
        IsPdf417RowAuto = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsPdf417RowAuto).AddTo(_disposables);
        IsPdf417RowEnabled = _barcodeProperty.ObserveProperty(x => x.IsPdf417RowEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        Pdf417EccLevelMax = _barcodeProperty.ObserveProperty(x => x.Pdf417EccLevelMax).ToReadOnlyReactiveProperty().AddTo(_disposables);
        Pdf417ColumnMax = _barcodeProperty.ObserveProperty(x => x.Pdf417ColumnMax).ToReadOnlyReactiveProperty().AddTo(_disposables);
        // Starts false and is never written by the code here.
        IsQrCodeEccLevelAuto = new ReactiveProperty<bool>().AddTo(_disposables);
        IsPdf417EccLevelAuto = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsPdf417EccLevelAuto).AddTo(_disposables);
        IsPdf417EccLevelEnabled = _barcodeProperty.ObserveProperty(x => x.IsPdf417EccLevelEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsMaxiCodeSeparatedDataVisible = _barcodeProperty.ObserveProperty(x => x.IsMaxiCodeSeparatedDataVisible).ToReadOnlyReactiveProperty().AddTo(_disposables);

        // IsJointChecked writes the model's IsJointEnabled, and IsJointEnabled below reads that
        // same model property back.
        IsJointChecked = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsJointEnabled).AddTo(_disposables);
        IsJointAuto = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsJointAuto).AddTo(_disposables);
        IsJointVertical = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.IsJointVertical).AddTo(_disposables);
        JointCount = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.JointCount).AddTo(_disposables);
        JointSpace = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.JointSpace).AddTo(_disposables);
        JointMessageID = _barcodeProperty.ToReactivePropertyAsSynchronized(x => x.JointMessageID).AddTo(_disposables);
        JointCountMax = _barcodeProperty.ObserveProperty(x => x.JointCountMax).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsJointEnabled = _barcodeProperty.ObserveProperty(x => x.IsJointEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);

        IsNoteVisible = _barcodeProperty.ObserveProperty(x => x.IsNoteVisible).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsSymbolSizeAutoEnabled = _barcodeProperty.ObserveProperty(x => x.IsSymbolSizeAutoEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);

        DataMatrixMacroList = new ObservableCollection<LocalizedEnum<DataMatrixMacroId>>(LocalizedEnum.CreateList<DataMatrixMacroId>());
        SelectedDataMatrixMacro = _barcodeProperty.ToReactivePropertyAsSynchronized(
                                x => x.DataMatrixMacroId, convert: x => LocalizedEnum.From(DataMatrixMacroList, x),
                                convertBack: x => x.ModelValue).AddTo(_disposables);

        IsNumberingChecked = _barcodeProperty.ToPropertyWrapper(x => x.IsNumberingChecked).AddTo(_disposables);

        // Starts enabled; OnSelectedObjectsChanged disables it while table cells are selected.
        IsBarcodeWidthEnaled = new ReactiveProperty<bool>(true);
        IsAdd01OnHeadEnabled = _barcodeProperty.ObserveProperty(x => x.IsAdd01OnHeadEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsRemoveParentheseEnabled = _barcodeProperty.ObserveProperty(x => x.IsRemoveParentheseEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsExpandingColumnNumberEnabled = _barcodeProperty.ObserveProperty(x => x.IsExpandingColumnNumberEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);

        // A one-time copy of the model's digit counts.
        NumberOfDigitsList = new ObservableCollectionExtended<int>();
        NumberOfDigitsList.ClearAndAddRange(_barcodeProperty.NumberOfDigitsList);

        // The payload pairs printer info with a handler. A null handler applies to every panel;
        // otherwise only the panel with the matching handler reacts.
        eventAggregator.GetEvent<PubSubEvent<(PrinterInfo, ILbxObjectHandler)>>().Subscribe(args =>
        {
            var (printerInfo, handler) = args;
            if (handler != null && !handler.Equals(_lbxObjectHandler))
            {
                return;
            }
            // The input-method model is refreshed after the support flag changes.
            IsCustomCommandSupported.Value = PrinterUtil.IsCustomCommandSupportedPrinter(printerInfo.Model);
            _inputMethodProperty?.UpdateProperties();

            DataText.Value = IsCustomCommandSupported.Value ? Resource.ELblObjPnlBrcdDataInput : Resource.ELblObjPnlBrcdData;
            // Without custom-command support, the data text box is forced visible; with support,
            // the input-method model keeps deciding.
            if(!IsCustomCommandSupported.Value)
            {
                IsBarcodeDataTextBoxVisible.Value = true;
            }
        }).AddTo(_disposables);
    }

    /// <summary>
    /// Copies the model's text-box enable state; a change also calls FocusView through the
    /// subscription in the constructor.
    /// </summary>
    private void UpdateEnabled()
    {
        IsTextBoxEnabled.Value = _barcodeProperty.IsEnableTextBox();
    }
}
