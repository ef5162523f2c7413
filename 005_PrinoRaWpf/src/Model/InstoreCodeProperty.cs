/*
 * Drives an editor for the in-store code settings of the first barcode object selected in a label
 * document. The constructor reads that barcode, the document's non-joined database field names and
 * its editable text objects. It then builds a format list from user-defined formats for the
 * barcode's protocol, plus built-in EAN-13 or EAN-8 formats when the UI language is "ja".
 * Selecting a format rebuilds one InstoreCodeInfo row per entry in its Projects, and each row
 * calls back into UpdateInstoreCode and UpdateIsCreateEnable when its input changes.
 * CreateCustomCommand writes the rows into the document's transfer script, and
 * RestoreInstorecodeSettings reads them back from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mime;
using System.Reactive.Disposables;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using LibLbx;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using Prism.Mvvm;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

public class InstoreCodeProperty : BindableBase, IDisposable
{
    private FormatDetail? _selectedFormat;
    private readonly string _uiLanguage;
    private readonly IBarcodeObj _selectedObj;
    private readonly ILbxObjectHandler _lbxObjectHandler;
    private readonly IInstoreCodeInfoService _instoreCodeInfoService;
    private bool _isCreateEnable;
    /// <summary>
    /// Set true by UpdateInstoreCode whenever a row changes, and reset to false after construction
    /// and after a restore.
    /// </summary>
    public bool IsEdited;
    public ObservableCollectionExtended<FormatDetail> FormatList { get; } = new();
    public FormatDetail? SelectedFormat
    {
        get => _selectedFormat;
        set
        {
            // Reselecting the current format returns here, so rows the user already filled in are
            // not rebuilt and lost.
            if (Equals(_selectedFormat, value))
                return;
            SetProperty(ref _selectedFormat, value);
            // Runs after the field is stored because UpdateInstoreCodeSetting reads
            // SelectedFormat.
            UpdateInstoreCodeSetting();
        }
    }
    public bool IsCreateEnable
    {
        get => _isCreateEnable;
        set
        {
            SetProperty(ref _isCreateEnable, value);
        }
    }

    public ReactiveProperty<BitmapImage?> LbxPreviewImage { get; }

    public ObservableCollection<InstoreCodeInfo> InstoreCodeSettingItems { get; } = new();
    /// <summary>
    /// Set by GetCurrentFormatList; it keeps its previous value when the barcode is neither EAN13
    /// nor EAN8.
    /// </summary>
    private ProtocolType _protocolType;
    private readonly List<string> _fieldNameList = new();
    private readonly List<ObjectPreviewData> _referenceObjList = new();
    private readonly CompositeDisposable _disposables = new();

    public InstoreCodeProperty(ILbxObjectHandler lbxObjectHandler, IInstoreCodeInfoService instoreCodeInfoService, IApplicationInfoService applicationInfoService)
    {
        _lbxObjectHandler = lbxObjectHandler;
        _instoreCodeInfoService = instoreCodeInfoService;
        // Later methods dereference this without a null check, so a barcode object must be among
        // the selected objects.
        _selectedObj = _lbxObjectHandler.GetSelectedPtObjs().OfType<IBarcodeObj>().FirstOrDefault()!;
        _fieldNameList = _lbxObjectHandler.Lbx.GetDatabaseFields().Where(x => !x.IsJoinedField).Select(x => x.FieldName).ToList();

        // Built before InitialFormat because every row created there receives this list.
        _referenceObjList = GetTextObjectList();

        LbxPreviewImage = new ReactiveProperty<BitmapImage?>().AddTo(_disposables);
        GenerateILbxForPreview();

        // Must be read before InitialFormat, since GetCurrentFormatList only adds built-in formats
        // when this equals "ja".
        _uiLanguage = applicationInfoService.GetPreference().General.UILanguage;
        InitialFormat();
        // Building rows already set this to true: each row's constructor sets SelectedInputMethod,
        // which invokes UpdateInstoreCode.
        IsEdited = false;
    }

    private void UpdateInstoreCodeSetting()
    {

        if (FormatList.Count == 0 || SelectedFormat is null)
        {
            return;
        }
        // Passed to every row's input method list so database-related choices can depend on the
        // document having a database file.
        var dbExists = !string.IsNullOrEmpty(_lbxObjectHandler.Lbx.DatabaseFileName);
        // Rows are replaced wholesale, so inputs made under the previous format are discarded.
        InstoreCodeSettingItems.Clear();

        foreach (var projectDataInfo in SelectedFormat.Projects)
        {
            //Check digit and price check digit are not user-editable.
            var instoreCodeInfo = new InstoreCodeInfo(UpdateInstoreCode, UpdateIsCreateEnable, projectDataInfo.Name,
                projectDataInfo.DigitCount, dbExists, _fieldNameList, _referenceObjList)
            {
                IsInputMethodComboBoxVisible = true,
                IsCheckDigit = false
            };

            InstoreCodeSettingItems.Add(instoreCodeInfo);
        }

        // With a check code the last row becomes the check digit; this assumes the format has at
        // least one entry.
        if (SelectedFormat.IsCheckCodeChecked)
        {
            var lastinstoreCodeInfo = InstoreCodeSettingItems.LastOrDefault();
            lastinstoreCodeInfo!.ProjectName = Resource.DlgCreateCustomBarcodeFormatCheckDigit;
            InitialCheckCodeProperties(lastinstoreCodeInfo);
        }

        if (SelectedFormat.IsPriceCheckCodeChecked)
        {
            if (SelectedFormat.IsCheckCodeChecked)
            {
                // The last row is the check digit, so the price check digit sits two rows before
                // it; with five rows that is index 2.
                var priceCheckInstoreCodeInfo =
                    InstoreCodeSettingItems[^3];
                priceCheckInstoreCodeInfo.ProjectName = Resource.DlgCreateCustomBarcodeFormatPriceCheckDigit;
                InitialCheckCodeProperties(priceCheckInstoreCodeInfo);
            }
            else
            {
                // Without a check code the price check digit is the second-to-last row; with five
                // rows that is index 3.
                var priceCheckInstoreCodeInfo =
                    InstoreCodeSettingItems[^2];
                priceCheckInstoreCodeInfo.ProjectName = Resource.DlgCreateCustomBarcodeFormatPriceCheckDigit;
                InitialCheckCodeProperties(priceCheckInstoreCodeInfo);
            }
        }
    }
    /// <summary>
    /// Hides every input editor and marks the row as a check digit, which UpdateIsCreateEnable
    /// accepts for an UnSelected row.
    /// </summary>
    private static void InitialCheckCodeProperties(InstoreCodeInfo item)
    {
        item.IsInputMethodComboBoxVisible = false;
        item.IsCheckDigit = true;
        item.IsNumericalInputVisible = false;
        item.IsMergeFieldVisible = false;
        item.IsReferenceObjectVisible = false;
    }

    private void InitialFormat()
    {
        var formatList = GetCurrentFormatList();
        FormatList.ClearAndAddRange(formatList); 
        // Assigning the first entry triggers the row rebuild; with an empty list this is null and
        // no rows are built.
        SelectedFormat = FormatList.FirstOrDefault();
    }

    private List<FormatDetail> GetCurrentFormatList()
    {
        var formats = new List<FormatDetail>();

        // For any other protocol no built-in formats are added, and the user-defined lookup uses
        // _protocolType as it stands.
        if (_selectedObj.GetBarcodeProperty().Protocol == BarcodeProtocol.EAN13)
        {
            _protocolType = ProtocolType.JAN13;

            if(_uiLanguage == "ja")
                formats.AddRange(CustomBarcodeUtil.GetJan13DefaultFormat());
        }
        else if (_selectedObj.GetBarcodeProperty().Protocol == BarcodeProtocol.EAN8)
        {
            _protocolType = ProtocolType.JAN8;
            if(_uiLanguage == "ja")
                formats.AddRange(CustomBarcodeUtil.GetJan8DefaultFormat());
        }
        // The lookup key is the enum name, for example "JAN13".
        var userDefinedFormats = _instoreCodeInfoService.GetUserDefinedInfo(_protocolType.ToString());
        formats.AddRange(userDefinedFormats);
        return formats;
    }

    /// <summary>
    /// Appends only formats whose FormatName is not already listed; existing entries with the same
    /// name are kept as they are, and the selection is untouched.
    /// </summary>
    public void UpdateFormatInfo()
    {
        var current = GetCurrentFormatList();

        var addedItems = current
            .ExceptBy(FormatList.Select(item => item.FormatName), item => item.FormatName)
            .ToList();

        FormatList.AddRange(addedItems);
    }

    /// <summary>
    /// Drops listed formats whose FormatName no longer appears in the current list. If the selected
    /// one was dropped, the first remaining format is selected and the rows are rebuilt.
    /// </summary>
    public void RemoveFormatInfo()
    {
        var current = GetCurrentFormatList();

        var removedItems = FormatList
            .ExceptBy(current.Select(item => item.FormatName), item => item.FormatName)
            .ToList();
        FormatList.RemoveItems(removedItems);

        // With no formats left, the rows are cleared and creation is disabled so no stale rows
        // stay on screen.
        if (FormatList.Count == 0)
        {
            SelectedFormat = null;
            InstoreCodeSettingItems.Clear();
            IsCreateEnable = false;
            return;
        }

        if (!FormatList.Contains(SelectedFormat!))
        {
            SelectedFormat = FormatList.FirstOrDefault();
        }
    }

    /// <summary>
    /// Walks the rows in order, copying each row's chosen value into Data for CreateCustomCommand
    /// and concatenating the text used for the preview. For example, an InputNumber row "12"
    /// followed by a PrinterInput row on a barcode whose text is "345" yields "12345". A
    /// DatabaseField row sets Data to the field name but adds nothing to the text.
    /// </summary>
    private void UpdateInstoreCode()
    {
        var textData = "";
        foreach (var data in InstoreCodeSettingItems)
        {
            switch (data.SelectedInputMethod.ModelValue)
            {
                case CustomBarcodeInputMethodId.InputNumber:
                    data.Data = data.NumericalInput;
                    textData += data.Data;
                    break;
                case CustomBarcodeInputMethodId.DatabaseField:
                    // A non-empty list is required before indexing with SelectedMergeFieldIndex.
                    if (data.MergeFieldList.Count != 0)
                    {
                        data.Data = data.MergeFieldList[data.SelectedMergeFieldIndex];
                    }

                    break;
                case CustomBarcodeInputMethodId.PrinterInput:
                    textData += _selectedObj.Text;
                    break;
                case CustomBarcodeInputMethodId.ReferredObject:
                    if (data.ReferenceObjectList.Count != 0 && data.SelectedReferenceObject is not null)
                    {
                        var obj = data.SelectedReferenceObject;
                        // Data keeps the referenced object's name for the script, while the
                        // preview uses that object's current text.
                        data.Data = obj.ObjectName;
                        textData += obj.Object.Text;
                    }
                    break;
            }
        }

        GenerateLbxPreview(textData);

        IsEdited = true;
    }

    private void UpdateIsCreateEnable()
    {
        // Every row must pass its rule; an empty row collection counts as passing. For example, an
        // InputNumber row with MaxDigit 5 passes only when IsInputValid is true, meaning exactly
        // five digits were entered.
        IsCreateEnable = InstoreCodeSettingItems.All(item => item.SelectedInputMethod.ModelValue switch
        {
            CustomBarcodeInputMethodId.UnSelected => item.IsCheckDigit,
            CustomBarcodeInputMethodId.InputNumber => item.IsInputValid,
            CustomBarcodeInputMethodId.ReferredObject => item.SelectedReferenceObject is not null,
            _ => true
        });
    }
    private void GenerateILbxForPreview()
    {
    }

    private void GenerateLbxPreview(string data)
    {
        if (string.IsNullOrEmpty(data)) return;
    }
    /// <summary>
    /// Enumerates all objects, including those inside groups, in reverse order. It keeps text
    /// objects and caps them at 255 before dropping edit-locked ones, so locked objects still count
    /// toward the cap.
    /// </summary>
    private List<ObjectPreviewData> GetTextObjectList()
    {
        return _lbxObjectHandler.Lbx.GetPtObjects()
            .EnumerateAllPtObjects(includeGroup: true)
            .Reverse()
            .OfType<ITextObj>()
            .Take(255) 
            .Where(x => !x.GetExtraProperty().LockEdit)
            .Select(obj => new ObjectPreviewData(obj))
            .ToList();
    }
    /// <summary>
    /// Overwrites the selected format's Projects with each row's name, digit count, input method
    /// and Data, so the in-memory format also changes. It then generates a script for the barcode's
    /// object name and merges it into the document's transfer script. SelectedFormat must not be
    /// null.
    /// </summary>
    public void CreateCustomCommand()
    {
        var formatInfo = SelectedFormat!;
        var projectList = new List<ProjectDetail>();

        foreach (var item in InstoreCodeSettingItems)
        {
            // The input method is stored as its enum name, which RestoreInstorecodeSettings parses
            // back with Enum.TryParse.
            projectList.Add(new ProjectDetail(item.ProjectName, item.MaxDigit, item.SelectedInputMethod.ModelValue.ToString(), item.Data!));
        }

        formatInfo.Projects = projectList;

        var script = FeatherScriptUtil.GenerateInstoreCodeCustomCommand(_selectedObj.ObjectName, formatInfo, _lbxObjectHandler);

        var info = _lbxObjectHandler.Lbx.GetSummaryInformation();
        var transferScript = FeatherScriptUtil.UpdateScript(_selectedObj.ObjectName, info.TransferScript, script);
        info.TransferScript = transferScript;
        _lbxObjectHandler.Lbx.SetSummaryInformation(info);
    }


    public void RestoreInstorecodeSettings()
    {
        var info = _lbxObjectHandler.Lbx.GetSummaryInformation();
        var transferScript = info.TransferScript;
        if (string.IsNullOrEmpty(transferScript)) return;

        // The last argument tells the parser whether the barcode is EAN-13, based on
        // _protocolType.
        var detail = FeatherScriptUtil.RestoreInstorecodeSettingsFromFeatherScript(_lbxObjectHandler, _selectedObj, transferScript, _protocolType == ProtocolType.JAN13);

        if (detail is null) return;

        if (!string.IsNullOrEmpty(detail.FormatName))
        {
            var found = FormatList.FirstOrDefault(x => x.FormatName == detail.FormatName);
            if (found is null)
            {
                // A restored format that is not in the list is inserted at the top and selected,
                // which builds rows from its Projects.
                FormatList.Insert(0, detail);
                SelectedFormat = detail;
            }
            else
            {
                SelectedFormat = found;
            }
        }

        // Row values are applied only when the restored entry count matches the rows, since they
        // are paired by position.
        if(detail.Projects.Count != InstoreCodeSettingItems.Count )
            return;

        foreach (var (dataInfo, instoreCodeInfo) in detail.Projects.Zip(InstoreCodeSettingItems))
        {
            // Rows whose stored method name does not parse keep their current settings.
            if (!Enum.TryParse<CustomBarcodeInputMethodId>(dataInfo.InputMethod, out var methodId))
            {
                continue;
            }
            // This assignment runs the row's callbacks, which update preview data and creation
            // state before the value fields below are set.
            instoreCodeInfo.SelectedInputMethod = LocalizedEnum.From<CustomBarcodeInputMethodInfo, CustomBarcodeInputMethodId>(instoreCodeInfo.MethodList, methodId)!;

            switch (methodId)
            {
                case CustomBarcodeInputMethodId.PrinterInput:
                    break;
                case CustomBarcodeInputMethodId.InputNumber:
                    instoreCodeInfo.NumericalInput = dataInfo.Data;
                    break;
                case CustomBarcodeInputMethodId.DatabaseField:
                    var index = instoreCodeInfo.MergeFieldList.FindIndex(x => x == dataInfo.Data);
                    if (index == -1)
                    {
                        // Inside the foreach, continue moves on to the next row when the stored
                        // field name is not in the list.
                        continue;
                    }

                    instoreCodeInfo.SelectedMergeFieldIndex = index;
                    break;
                case CustomBarcodeInputMethodId.ReferredObject:
                    {
                        var referObj = instoreCodeInfo.ReferenceObjectList.FirstOrDefault(x => x.ObjectName == dataInfo.Data);
                        if (referObj is not null)
                        {
                            instoreCodeInfo.SelectedReferenceObject = referObj;
                        }

                        break;
                    }
            }
        }

        // Setting the row values fired UpdateInstoreCode, so the flag is cleared to mark the
        // restored state as unedited.
        IsEdited = false;
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
}
/// <summary>
/// Holds one row of a format: its input method, the value entered for that method, and visibility
/// flags for the matching editors. Every setter of user input stores its value and then invokes
/// both owner callbacks, so the owner's preview data and creation state stay current.
/// </summary>
public class InstoreCodeInfo : BindableBase
{
    private CustomBarcodeInputMethodInfo _selectedInputMethod;
    private string? _numericalInput;
    private bool _isInputValid;
    private bool _isNumericalInputVisible;
    private int _selectedMergeFieldIndex;
    private bool _isMergeFieldVisible;
    private ObjectPreviewData? _selectedReferenceObject;
    private bool _isReferenceObjectVisible;
    public string ProjectName { get; set; }
    public List<CustomBarcodeInputMethodInfo> MethodList { get; set; }
    public CustomBarcodeInputMethodInfo SelectedInputMethod
    {
        get => _selectedInputMethod;
        set
        {
            if (Equals(_selectedInputMethod, value))
                return;
            SetProperty(ref _selectedInputMethod, value);
            UpdateInputMethodProperties();
            _updateInstorecodeData.Invoke();
            _updateCreateEnable.Invoke();
        }
    }
    public bool IsInputMethodComboBoxVisible { get; set; }
    public bool IsCheckDigit { get; set; }
    public string? Data { get; set; }
    public uint MaxDigit { get; set; }
    public string? NumericalInput
    {
        get => _numericalInput;
        set
        {
            if (Equals(_numericalInput, value))
                return;
            // A value that fails validation is ignored, so the property keeps its old text and no
            // callbacks run.
            if (IsValidNumber(value) == false)
                return;
            // Data is kept in step with the typed number before the callbacks read it.
            Data = value;
            SetProperty(ref _numericalInput, value);
            ValidateInput();

            _updateInstorecodeData.Invoke();
            _updateCreateEnable.Invoke();
        }
    }

    /// <summary>
    /// Null or empty is accepted so that the field can be cleared; otherwise the value must fit
    /// MaxDigit and parse as a long. With MaxDigit 4, "0123" passes while "12345" and "12a" are
    /// rejected.
    /// </summary>
    private bool IsValidNumber(string? value)
    {
        return string.IsNullOrEmpty(value) || 
               (value.Length <= MaxDigit && long.TryParse(value, out _));
    }
    public bool IsInputValid
    {
        get => _isInputValid;
        set => SetProperty(ref _isInputValid, value);
    }

    /// <summary>
    /// Valid only when the length equals MaxDigit exactly; null input compares as unequal. With
    /// MaxDigit 5, "123" is invalid and "12345" is valid.
    /// </summary>
    private void ValidateInput()
    {
        long? length = NumericalInput?.Length;
        var maxLength = MaxDigit;
        IsInputValid = length == maxLength;
    }

    public bool IsNumericalInputVisible
    {
        get => _isNumericalInputVisible;
        set => SetProperty(ref _isNumericalInputVisible, value);
    }
    public List<string> MergeFieldList { get; set; }
    public int SelectedMergeFieldIndex
    {
        get => _selectedMergeFieldIndex;
        set
        {
            if (Equals(_selectedMergeFieldIndex, value))
                return;
            SetProperty(ref _selectedMergeFieldIndex, value);

            _updateInstorecodeData.Invoke();
            _updateCreateEnable.Invoke();
        }
    }
    public bool IsMergeFieldVisible
    {
        get => _isMergeFieldVisible;
        set => SetProperty(ref _isMergeFieldVisible, value);
    }

    public List<ObjectPreviewData> ReferenceObjectList { get; set; }
    public ObjectPreviewData? SelectedReferenceObject
    {
        get => _selectedReferenceObject;
        set
        {
            if (Equals(_selectedReferenceObject, value))
                return;
            SetProperty(ref _selectedReferenceObject, value);
            _updateInstorecodeData.Invoke();
            _updateCreateEnable.Invoke();
        }
    }
    public bool IsReferenceObjectVisible
    {
        get => _isReferenceObjectVisible;
        set => SetProperty(ref _isReferenceObjectVisible, value);
    }

    public string DigitsText { get; set; }

    private readonly Action _updateInstorecodeData;
    private readonly Action _updateCreateEnable;

    /// <summary>
    /// The callbacks are stored first because setting SelectedInputMethod below invokes them;
    /// MethodList must contain at least one entry. DigitsText becomes "" for 0 digits, or, for 3
    /// digits, "(3" plus the plural resource plus ")".
    /// </summary>
    public InstoreCodeInfo(Action updateInstorecodeData, Action updateCreateEnable, string projectName, uint digits, bool isDBMerge, List<string>? mergeFieldList = null,List<ObjectPreviewData>? textObjectList = null)
    {
        _updateInstorecodeData = updateInstorecodeData;
        _updateCreateEnable = updateCreateEnable;
        ProjectName = projectName;
        DigitsText = digits == 0
            ? ""
            : "(" + digits +
              (digits == 1
                  ? Resource.DlgCustomBarcodeDigit
                  : Resource.DlgCustomBarcodeDigits) + ")";

        MaxDigit = digits;
        MethodList = InputMethodList.InstoreCodeInputMethods
            .Select(x => new CustomBarcodeInputMethodInfo(x, isDBMerge)).ToList();
        MergeFieldList = mergeFieldList;
        ReferenceObjectList = textObjectList;
        SelectedInputMethod = MethodList[0];
        IsInputMethodComboBoxVisible = true;
    }
    /// <summary>
    /// Shows exactly one editor for InputNumber, DatabaseField or ReferredObject, and none for
    /// UnSelected or PrinterInput.
    /// </summary>
    private void UpdateInputMethodProperties()
    {
        if (MethodList.Count == 0)
        {
            return;
        }

        switch (SelectedInputMethod.ModelValue)
        {
            case CustomBarcodeInputMethodId.UnSelected:
                IsNumericalInputVisible = false;
                IsMergeFieldVisible = false;
                IsReferenceObjectVisible = false;
                break;
            case CustomBarcodeInputMethodId.InputNumber:
                IsNumericalInputVisible = true;
                IsMergeFieldVisible = false;
                IsReferenceObjectVisible = false;

                break;
            case CustomBarcodeInputMethodId.DatabaseField:
                IsNumericalInputVisible = false;
                IsMergeFieldVisible = true;
                IsReferenceObjectVisible = false;
                break;
            case CustomBarcodeInputMethodId.PrinterInput:
                IsNumericalInputVisible = false;
                IsMergeFieldVisible = false;
                IsReferenceObjectVisible = false;
                break;
            case CustomBarcodeInputMethodId.ReferredObject:
                IsNumericalInputVisible = false;
                IsMergeFieldVisible = false;
                IsReferenceObjectVisible = true;
                break;
        }

        RaisePropertyChanged(nameof(UpdateInputMethodProperties));
    }
}

/// <summary>
/// An immutable holder of a format name, a visibility flag and an optional command, all of which
/// default to empty or off.
/// </summary>
public class FormatListComposition
{
    public string FormatName { get;}
    public bool IsInstoreCodeVisible {get;}
    public Prism.Commands.DelegateCommand? InstoreCodeSettingCommand {get;}

    public FormatListComposition(string formatName = "", bool isInstoreCodeVisible = false, Prism.Commands.DelegateCommand? command = null)
    {
        FormatName = formatName;
        IsInstoreCodeVisible = isInstoreCodeVisible;
        InstoreCodeSettingCommand = command;
    }
}
