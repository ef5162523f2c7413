/*
 * Builds a separate preview document for editing one barcode, then moves the result into the
 * document being edited. CreatePreview saves the original Lbx to a timestamped temp file, reopens
 * it with a preferred printer resolution and removes every object. It then wires numbering,
 * merge-field and input-method properties to the preview and copies the numbering count and
 * database data across. BuildNavigationParameters hands these to the dialog, so it depends on
 * CreatePreview having succeeded. InsertEditedBarcode copies the selected preview barcode into the
 * original, and Dispose releases the preview and deletes the temp file.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Services;
using LibLbx;
using Prism.Regions;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using IOFile = System.IO.File;
using IOPath = System.IO.Path;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// バーコード挿入ダイアログ用のプロパティ。
/// プリンタ解像度に一致するプレビュー用 Lbx を生成し、
/// バーコード編集中の部品を配置する。ダイアログ終了時に選択された部品を編集対象の Lbx へ挿入する。
/// </summary>
public class BarcodeInsertDialogProperty : IDisposable
{
    /// <summary>
    /// Null until Initialize assigns it and again after Dispose; methods that read it through ?. or
    /// a null check do nothing while it is null.
    /// </summary>
    public ILbxObjectHandler? PreviewHandler { get; private set; }

    private readonly IDirectoryPathService _directoryPathService;
    /// <summary>
    /// Numbering settings owned by the caller; the preview reads from it at setup and writes back
    /// only through WriteBackNumberingCount.
    /// </summary>
    private readonly NumberingProperty? _sharedNumberingProperty;
    private readonly CompositeDisposable _disposables;
    private NumberingProperty? _numberingProperty;
    private MergeFieldProperty? _mergeFieldProperty;
    private InputMethodProperty? _inputMethodProperty;
    private IUndoManager? _undoManager;
    private ILbxObjectHandler? _originalHandler;
    /// <summary>
    /// Path of the saved copy the preview Lbx was loaded from; DeletePreviewTempFile removes the
    /// file and clears this field.
    /// </summary>
    private string? _previewTempFilePath;

    public BarcodeInsertDialogProperty(IDirectoryPathService directoryPathService, NumberingProperty? sharedNumberingProperty)
    {
        _directoryPathService = directoryPathService;
        _sharedNumberingProperty = sharedNumberingProperty;
        _disposables = new CompositeDisposable();
    }

    /// <summary>
    /// プレビュー生成から補助プロパティ構築までを一括実行する。
    /// 戻り値で生成成否を返す。
    /// </summary>
    public bool CreatePreview(ILbxObjectHandler originalHandler)
    {
        if (originalHandler is null) return false;

        // A failed save or an empty printer resolution list yields null, and then nothing is
        // initialized and PreviewHandler stays null.
        var previewHandler = CreateLbxObjectHandlerForPreview(originalHandler.Lbx);
        if (previewHandler is null) return false;

        Initialize(originalHandler, previewHandler);
        SetupAuxiliaryProperties();

        return true;
    }

    /// <summary>
    /// 起動時にプレビュー用の LbxObjectHandler を設定する。
    /// </summary>
    public void Initialize(ILbxObjectHandler originalHandler, ILbxObjectHandler previewHandler)
    {
        _originalHandler = originalHandler;
        PreviewHandler = previewHandler;

        // バーコードプレビュー用は空のプレビューからはじめるため、コピーから部品のみ削除する
        foreach (var obj in PreviewHandler.Lbx.GetPtObjects().ToList())
        {
            PreviewHandler.RemoveObject(obj);
        }
    }

    /// <summary>
    /// 編集対象の DatabaseData とフィールド情報をプレビュー用 Lbx にコピーする。
    /// </summary>
    private void PropagateDatabaseData()
    {
        if (_originalHandler is null || PreviewHandler is null) return;

        var dataTable = _originalHandler.DatabaseData?.Value;
        // A table without columns counts as no database and is not copied.
        if (dataTable is null or { Columns.Count: 0 }) return;

        var srcLbx = _originalHandler.Lbx;
        PreviewHandler.SetDatabaseData(
            dataTable,
            srcLbx.DatabaseFileName,
            srcLbx.DatabaseTableName,
            srcLbx.IsFieldNameFromDatabaseTopLine,
            databaseDataChanged: true);
    }

    /// <summary>
    /// バーコードプレビュー編集用の補助プロパティを初期化する。
    /// </summary>
    public void SetupAuxiliaryProperties()
    {
        // New instances are created on each call and added to _disposables; each subscribes to
        // PreviewHandler, so Initialize must already have set it.
        _numberingProperty = new NumberingProperty().AddTo(_disposables);
        _mergeFieldProperty = new MergeFieldProperty().AddTo(_disposables);
        _inputMethodProperty = new InputMethodProperty(_mergeFieldProperty).AddTo(_disposables);

        _numberingProperty.SubscribeSelectedObjectChanged(PreviewHandler!);
        _mergeFieldProperty.SubscribeSelectedObjectChanged(PreviewHandler!);
        _inputMethodProperty.SubscribeSelectedObjectChanged(PreviewHandler!);

        // Runs after the new numbering property exists, because InheritNumberingCount dereferences
        // it.
        InheritNumberingCount();
        PropagateDatabaseData();
    }

    /// <summary>
    /// 編集対象の Lbx の連番設定をバーコードプレビューに引き継ぐ。
    /// </summary>
    private void InheritNumberingCount()
    {
        if (_sharedNumberingProperty is null) return;
        _numberingProperty!.NumberingCount.Value = _sharedNumberingProperty.NumberingCount.Value;
    }

    /// <summary>
    /// バーコードプレビューで変更された連番設定を編集対象の Lbx に書き戻す。
    /// </summary>
    public void WriteBackNumberingCount()
    {
        if (_sharedNumberingProperty is null || _numberingProperty is null) return;
        _sharedNumberingProperty.NumberingCount.Value = _numberingProperty.NumberingCount.Value;
    }

    /// <summary>
    /// ダイアログ表示用のナビゲーションパラメータを組み立てる。
    /// </summary>
    public NavigationParameters BuildNavigationParameters()
    {
        // The null-forgiving entries hold real values only after CreatePreview succeeded;
        // _undoManager is set while the preview handler is created.
        return new NavigationParameters
        {
            { "LbxObjectHandler", PreviewHandler! },
            { "UndoManager", _undoManager! },
            { "NumberingProperty", _numberingProperty! },
            { "MergeFieldProperty", _mergeFieldProperty! },
            { "InputMethodProperty", _inputMethodProperty! }
        };
    }

    /// <summary>
    /// バーコード部品をプレビューに仮配置し、選択状態にする。
    /// </summary>
    public IPtObj? AddTemporaryBarcode()
    {
        var newObject = PreviewHandler?.AddNewObject(ObjectType.Barcode);
        if (newObject is IBarcodeObj barcode)
        {
            ApplyInitialBarcodeProperty(barcode);
            PreviewHandler!.SelectedObjects.ClearAndAdd(newObject);
        }
        return newObject;
    }

    /// <summary>
    /// 仮配置したバーコード部品に初期 BarcodeProperty を設定する。
    /// 保存済みのバーコード Lbx があれば、そのプロパティを引き継ぐ。
    /// </summary>
    private void ApplyInitialBarcodeProperty(IBarcodeObj barcode)
    {
        // When a stored property exists, it is applied through LatestBarcodeLbx.Apply with the
        // preview's horizontal printer resolution.
        var inherited = LatestBarcodeLbx.LoadProperty(_directoryPathService);
        if (inherited is not null)
        {
            LatestBarcodeLbx.Apply(barcode, inherited, string.Empty, GetCurrentPrinterXResolution());
            return;
        }

        // 引き継ぎ Lbx が存在しない場合は、初期入力データのみ空にする。
        var prop = barcode.GetBarcodeProperty();
        prop.Data = string.Empty;
        barcode.SetBarcodeProperty(prop);
    }

    /// <summary>
    /// プレビューキャンバス上で選択中のバーコード部品の Data をクリアする。
    /// </summary>
    public void ClearData()
    {
        var barcode = PreviewHandler?.GetSelectedPtObjs().OfType<IBarcodeObj>().FirstOrDefault();
        if (barcode is null) return;

        var prop = barcode.GetBarcodeProperty();
        if (string.IsNullOrEmpty(prop.Data)) return;

        prop.Data = string.Empty;
        barcode.SetBarcodeProperty(prop);
        PreviewHandler!.SelectedObjects.ClearAndAdd(barcode);
    }

    /// <summary>
    /// プレビュー用 Lbx を引き継ぎ用バーコード Lbx ファイルへ保存する。
    /// </summary>
    public void SaveAsLatest()
    {
        if (PreviewHandler is null) return;
        LatestBarcodeLbx.Save(PreviewHandler.Lbx, _directoryPathService);
    }

    private int GetCurrentPrinterXResolution()
    {
        return PreviewHandler?.Lbx.GetLayoutSheet().PrinterResolution.Width ?? 0;
    }

    /// <summary>
    /// プレビューキャンバス上の選択中バーコードを編集対象の Lbx に挿入する。
    /// </summary>
    public void InsertEditedBarcode()
    {
        if (_originalHandler is null) return;

        // Only the first selected barcode is inserted; other selected objects are ignored.
        var barcode = PreviewHandler?.GetSelectedPtObjs().OfType<IBarcodeObj>().FirstOrDefault();
        if (barcode is null) return;

        var barcodeProperty = barcode.GetBarcodeProperty();

        // The merge style's name is resolved to its field name in the preview Lbx; if no style
        // matches, mergeFieldName stays null and the copy is inserted without a field merge.
        string? mergeFieldName = null;
        if (barcode.IsDbMerge)
        {
            var styleName = barcode.GetDbMergeProperty().MergeFieldStyle;
            mergeFieldName = PreviewHandler!.Lbx.GetDatabaseMergeFieldStyles()
                .FirstOrDefault(s => s.Name == styleName)?.FieldName;
        }

        // The state is reset to None before the object is added, and the add, the field merge and
        // the selection all run inside the action passed to MergeRegisterUndoPointAction.
        _originalHandler.CurrentState = ILbxObjectHandler.State.None;
        _originalHandler.MergeRegisterUndoPointAction(() =>
        {
            if (_originalHandler.AddNewObject(ObjectType.Barcode) is IBarcodeObj newBarcode)
            {
                newBarcode.SetBarcodeProperty(barcodeProperty);
                if (!string.IsNullOrEmpty(mergeFieldName))
                {
                    _originalHandler.MergeField(
                        new System.Collections.Generic.Dictionary<IPtObj, string> { { newBarcode, mergeFieldName } },
                        registerUndoPoint: true);
                }
                _originalHandler.SelectedObjects.ClearAndAdd(newBarcode);
                _originalHandler.RequestScrollToObject(newBarcode);
            }
        });
        // Focus returns to the original view even when AddNewObject does not return a barcode.
        _originalHandler.FocusView();
    }

    /// <summary>
    /// プレビューキャンバス上の選択中バーコード部品に挿入可能なデータが入っているか判定する。
    /// </summary>
    public bool IsEditedDataValid()
    {
        var barcode = PreviewHandler?.GetSelectedPtObjs().OfType<IBarcodeObj>().FirstOrDefault();
        if (barcode is null) return false;

        // データベース差し込み部品は常に挿入可能とする
        if (barcode.IsDbMerge)
        {
            return true;
        }

        return BarcodeInsertDataValidator.IsInsertable(barcode.GetBarcodeProperty());
    }

    private ILbxObjectHandler? CreateLbxObjectHandlerForPreview(ILbx lbx)
    {
        var sharedTempDir = _directoryPathService.GetSharedTempDirPath(Enums.SharedDirType.BarcodePreview);
        var fileName = $"bp-{DateTime.Now:yyyyMMddhhmmssfff}.lbx";
        var fileFullPath = IOPath.Combine(sharedTempDir, fileName);

        if (!lbx.Save(fileFullPath))
        {
            return null;
        }
        // Recorded right after a successful save, so Dispose deletes the file even when the
        // resolution check below returns null.
        _previewTempFilePath = fileFullPath;

        var previewLbx = LbxFactory.CreateFromPath(fileFullPath);

        var printerResolutions = lbx.GetCurrentPrinterResolutionList();
        if (printerResolutions.Count() == 0)
        {
            return null;
        }
        // 正方形の解像度を優先する
        var printerResolution = printerResolutions.FirstOrDefault(x => x.Width == x.Height);
        if (printerResolution == default)
        {
            printerResolution = printerResolutions.First();
        }
        previewLbx.GetLayoutSheet().PrinterResolution = printerResolution;

        // The preview gets its own canvas, undo manager, clipboard and heavy-process services, so
        // its edits and undo history stay apart from the original handler.
        var canvas = PtCanvasFactory.Create("", "", "");
        _undoManager = new UndoManager(previewLbx);

        var clipboardService = new ClipboardService();
        var heavyProcessService = new HeavyProcessService();
        return LbxObjectHandlerFactory.Create(previewLbx, canvas, _undoManager, clipboardService, heavyProcessService);
    }

    public void Dispose()
    {
        _disposables.Dispose();
        PreviewHandler?.Dispose();
        // Clearing the reference makes later calls that check PreviewHandler do nothing instead of
        // touching the disposed handler.
        PreviewHandler = null;
        DeletePreviewTempFile();
    }

    private void DeletePreviewTempFile()
    {
        if (string.IsNullOrEmpty(_previewTempFilePath)) return;
        try
        {
            IOFile.Delete(_previewTempFilePath);
        }
        catch
        {
        }
        _previewTempFilePath = null;
    }
}
