/*
 * Holds the state of a dialog that builds a tax-price custom command for a label layout. The state
 * is one reference text object, a calculation method, a rounding method, a rounding precision and
 * a tax rate. The selection setters mark the data as edited and call UpdateTaxPrice, and changing
 * the reference object also recomputes IsCreateEnable. The constructor reads the default tax rate,
 * takes the first selected text object as the command target and fills the reference list.
 * CreateCustomCommand merges the generated script into the layout's transfer script, and
 * RestoreSettingsFromScript reads that script back into the selections by matching names in the
 * list the constructor built.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Media.Imaging;

namespace PrinoRa.Wpf.Model;

public class TaxPriceProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Owns the LbxPreviewImage reactive property, which is added in the constructor and released
    /// by Dispose.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();

    private ObjectPreviewData? _selectedReferenceObject;
    private int _selectedCalculationIndex;
    private int _selectedRoundingMethodIndex;
    private int _selectedRoundingPrecisionIndex;
    private uint _taxRate;
    private bool _isChangeTaxRate;
    private bool _isCreateEnable;

    /// <summary>
    /// Plain field, so changing it raises no notification. Every selection setter sets it to true
    /// when its value actually changes, and RestoreSettingsFromScript sets it back to false.
    /// </summary>
    public bool IsEdited = false;

    /// <summary>
    /// 参照オブジェクトの選択
    /// </summary>
    public ObjectPreviewData? SelectedReferenceObject
    {
        get => _selectedReferenceObject;
        set
        {
            // Returning early on an equal value keeps IsEdited and the recalculation from running
            // when a binding writes the same value again.
            if (Equals(_selectedReferenceObject, value))
            {
                return;
            }
            SetProperty(ref _selectedReferenceObject, value);

            IsEdited = true;

            // Runs before UpdateTaxPrice, so IsCreateEnable already reflects the new reference,
            // including null.
            UpdateIsCreateEnable(value);
            UpdateTaxPrice();
        }
    }
    /// <summary>
    /// 計算方法の選択
    /// </summary>
    public int SelectedCalculationIndex
    {
        get => _selectedCalculationIndex;
        set
        {
            if (Equals(_selectedCalculationIndex, value))
            {
                return;
            }
            SetProperty(ref _selectedCalculationIndex, value);

            IsEdited = true;

            UpdateTaxPrice();
        }
    }
    /// <summary>
    /// 丸め方法の選択
    /// </summary>
    public int SelectedRoundingMethodIndex
    {
        get => _selectedRoundingMethodIndex;
        set
        {
            if (Equals(_selectedRoundingMethodIndex, value))
            {
                return;
            }
            SetProperty(ref _selectedRoundingMethodIndex, value);

            IsEdited = true;

            UpdateTaxPrice();
        }
    }
    /// <summary>
    /// 丸め精度の選択
    /// </summary>
    public int SelectedRoundingPrecisionIndex
    {
        get => _selectedRoundingPrecisionIndex;
        set
        {
            if (Equals(_selectedRoundingPrecisionIndex, value))
            {
                return;
            }
            SetProperty(ref _selectedRoundingPrecisionIndex, value);

            IsEdited = true;

            UpdateTaxPrice();
        }
    }
    /// <summary>
    /// 消費税率
    /// </summary>
    public uint TaxRate
    {
        get => _taxRate;
        set
        {
            if (Equals(_taxRate, value))
            {
                return;
            }
            SetProperty(ref _taxRate, value);

            IsEdited = true;

            UpdateTaxPrice();
        }
    }
    /// <summary>
    /// 消費税率変更用のチェックボックス
    /// </summary>
    public bool IsChangeTaxRate
    {
        get => _isChangeTaxRate;
        set
        {
            // Uses SetProperty's changed result instead of an equality guard, and unlike the other
            // setters it does not trigger UpdateTaxPrice.
            if (SetProperty(ref _isChangeTaxRate, value))
            {
                IsEdited = true;
            }
        }
    }

    /// <summary>
    /// SelectedReferenceObjectがnullの時は押せないよ～ってこと。
    /// </summary>
    public bool IsCreateEnable
    {
        get => _isCreateEnable;
        // Derived from SelectedReferenceObject and does not mark the data as edited.
        set => SetProperty(ref _isCreateEnable, value);
    }

    /// <summary>
    /// プレビュー画像
    /// </summary>
    public ReactiveProperty<BitmapImage?> LbxPreviewImage { get; }
    /// <summary>
    /// 参照オブジェクトのリスト
    /// </summary>
    public ObservableCollectionExtended<ObjectPreviewData> ReferenceObjectList { get; } = new();
    /// <summary>
    /// 計算方法のList
    /// </summary>
    public ObservableCollectionExtended<LocalizedEnum<CalculationMethod>> CalculationMethodList { get; } = new(
        LocalizedEnum.CreateList<CalculationMethod>());
    /// <summary>
    /// 丸め方法のリスト
    /// </summary>
    public ObservableCollectionExtended<LocalizedEnum<RoundingMethod>> RoundingMethodList { get; } = new(
        LocalizedEnum.CreateList<RoundingMethod>().OrderByDescending(e => e.ModelValue));
    /// <summary>
    /// 丸め精度のリスト
    /// </summary>
    public ObservableCollectionExtended<LocalizedEnum<RoundingPrecision>> RoundingPrecisionList { get; } = new(
        LocalizedEnum.CreateList<RoundingPrecision>());

    private readonly ILbxObjectHandler _lbxObjectHandler;
    /// <summary>
    /// First text object among the selected objects, or null when none is selected. Its ObjectName
    /// keys the generated script.
    /// </summary>
    private readonly ITextObj _selectedObj;//選択したオブジェクト
    private readonly ILbxFactoryService _lbxFactoryService;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly string _currentLbxfilePath;
    private readonly string _jobName;

    public TaxPriceProperty(ILbxObjectHandler lbxObjectHandler, ILbxFactoryService lbxFactoryService,IApplicationInfoService applicationInfoService,string currentLbxfilePath, string jobName)
    {
        LbxPreviewImage = new ReactiveProperty<BitmapImage?>().AddTo(_disposables);

        _lbxObjectHandler = lbxObjectHandler;
        _lbxFactoryService = lbxFactoryService;

        _currentLbxfilePath = currentLbxfilePath;

        _applicationInfoService = applicationInfoService;

        _jobName = jobName;

        // Written to the backing field instead of the TaxRate setter, so construction leaves
        // IsEdited false.
        _taxRate = _applicationInfoService.GetTaxRate();
        

        //Focusedが選ばれているはずのものを。
        _selectedObj = lbxObjectHandler.GetSelectedPtObjs().OfType<ITextObj>().FirstOrDefault();

        GenerateILbxForPreview();

        InitialTextObjectList();
    }

    private void GenerateILbxForPreview()
    {
    }

    private void InitialTextObjectList()
    {
        // Enumerates every placed object, including grouped ones, in reverse order and keeps text
        // objects. The cap of 255 applies before locked objects are removed, so with 300 text
        // objects and 10 locked ones among the first 255, the list gets 245 entries.
        var textObjectList = _lbxObjectHandler.Lbx.GetPtObjects()
                                              .EnumerateAllPtObjects(
                                                   includeGroup: true) //固定オブジェクト含む、ID無視の全配置オブジェクトの列挙
                                              .Reverse() //先に文字列候補を入れたかったから
                                              .OfType<ITextObj>()
                                              .Take(255)
                                              .Where(x => x.GetExtraProperty().LockEdit == false) //編集ロックされてない時
                                              .Select(obj => new ObjectPreviewData(obj))
                                              .ToList();

        // Replaces any previous contents of the list instead of appending to them.
        ReferenceObjectList.ClearAndAddRange(textObjectList);

        UpdateTaxPrice();
    }

    private void UpdateTaxPrice()
    {
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    /// <summary>
    /// 自作命令を作る
    /// </summary>
    public void CreateCustomCommand()
    {
        // The three list lookups below index directly with the stored selections, which start at
        // 0, so each list needs an entry at the selected index.
        var referenceObject = SelectedReferenceObject.Object;
        bool isTaxIncluded = CalculationMethodList[SelectedCalculationIndex].ModelValue is CalculationMethod.TaxIncluded;
        // The enum value is cast to the script's int, so with the descending sort, index 0 yields
        // the largest rounding value.
        int roundingType = (int)RoundingMethodList[SelectedRoundingMethodIndex].ModelValue;
        int precision = (int)(RoundingPrecisionList[SelectedRoundingPrecisionIndex].ModelValue);
        // With the override unchecked, any rate entered earlier is replaced by the service's rate
        // before the script is built. This goes through the setter and can set IsEdited.
        if (IsChangeTaxRate == false)
        {
            TaxRate = _applicationInfoService.GetTaxRate();
        }

        // IsChangeTaxRate is stored alongside the rate so that RestoreSettingsFromScript can
        // restore the checkbox.
        var taxPriceScriptInfo = new TaxPriceScriptInfo(referenceObject.ObjectName, isTaxIncluded, roundingType, precision, TaxRate, IsChangeTaxRate);

        var taxCommandScript = FeatherScriptUtil.GenerateTaxPriceCustomCommand(_selectedObj.ObjectName, taxPriceScriptInfo);

        // Read-modify-write: only TransferScript is replaced, and the other summary fields are
        // written back as they were read.
        var beforeSummaryInfo = _lbxObjectHandler.Lbx.GetSummaryInformation();//スクリプトの記載以外は書き戻すから。

        // Merges the tax command for the target object's name into whatever transfer script
        // already exists.
        var newCommandScript = FeatherScriptUtil.UpdateScript(_selectedObj.ObjectName, beforeSummaryInfo.TransferScript, taxCommandScript);

        beforeSummaryInfo.TransferScript = newCommandScript;
        _lbxObjectHandler.Lbx.SetSummaryInformation(beforeSummaryInfo);//サマリー情報の書き込み

    }

    /// <summary>
    /// スクリプトの設定を復元する
    /// </summary>
    public void RestoreSettingsFromScript()
    {
        var sumInfo = _lbxObjectHandler.Lbx.GetSummaryInformation();
        // 転送スクリプトを取得
        var script = sumInfo.TransferScript;
        // A layout without a transfer script keeps the constructor defaults.
        if (string.IsNullOrEmpty(script)) return;//空のスクリプト
                                                 // スクリプトから転送情報を復元
        var info = FeatherScriptUtil.RestoreTaxSettingsFromFeatherScript(_lbxObjectHandler, _selectedObj, script);
        if (info is null) return;// スクリプトから復元できなかった場合は何もしない

        // 参照オブジェクトの設定
        var reference = ReferenceObjectList.FirstOrDefault(x => x.ObjectName == info.ReferenceObject);
        // A reference name missing from ReferenceObjectList, for example because that object is
        // edit-locked or beyond the 255 cap, stops the restore.
        if (reference is null) return;

        //保存されているスクリプトの中身の内容で有効かを調べる。
        int selectedRoundingMethodIndex = ListUtil.FindIndex(RoundingMethodList, x => ((int)x.ModelValue) == info.RoundingType);
        // All lookups are validated before any setter runs, so a script that only partly matches
        // changes no selection.
        if (selectedRoundingMethodIndex is -1) return;

        int selectedRoundingPrecisionIndex = ListUtil.FindIndex(RoundingPrecisionList, x => ((int)x.ModelValue) == info.RoundingPrecision);
        if (selectedRoundingPrecisionIndex is -1) return;

        //計算方法、丸め方法、丸め精度
        SelectedCalculationIndex = info.IsTaxIncluded ? 0 : 1;
        // Also sets IsCreateEnable to true, because the reference found here is not null.
        SelectedReferenceObject = reference;
        SelectedRoundingMethodIndex = selectedRoundingMethodIndex;
        SelectedRoundingPrecisionIndex = selectedRoundingPrecisionIndex;

        // 消費税率
        TaxRate = info.TaxRate;
        IsChangeTaxRate = info.IsChangeTaxRate;

        // The setters above mark the data as edited, so it is reset here and a freshly restored
        // state counts as unchanged.
        IsEdited = false;//ここ触るとisEditedが真になるのはおかしい。
    }

    private void UpdateIsCreateEnable(ObjectPreviewData selectedReferenceObject)
    {
        // False for a null reference, which disables creating the command.
        IsCreateEnable = selectedReferenceObject is not null;
    }
}
