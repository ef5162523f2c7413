/*
 * Produces merge field preview images from a throwaway copy of a label, so trying field
 * assignments never touches the live handler. Create saves the live label to a temporary LBX file,
 * maps each mergeable object to the row of its enclosing text, and loads the copy through
 * LoadClone. Render applies the requested field names to the copy in one MergeField call, selects
 * the record and hands the copy's objects to the image generator. When a field applied last time
 * is cleared, Render reloads the copy first. Dispose releases the copy's handler and deletes the
 * temporary file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Util;
using LibLbx;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Model;

/// <summary>
///     結合フィールドポップアップ表示中のラベルを、本体の<see cref="ILbxObjectHandler" />と
///     独立したクローン上で合成再生成するサービス。
///     任意のデータ行に対応する全結合フィールドの値を
///     <see cref="ILbxObjectHandler.MergeField(IDictionary{IPtObj,string},bool)" />で一度に適用する。
/// </summary>
public sealed class MergeFieldPreviewRenderer : IDisposable
{
    /// <summary>
    /// Data given to every reloaded copy. It comes from the pending connection when one exists,
    /// otherwise from the live handler.
    /// </summary>
    private readonly DataTable _databaseData;

    /// <summary>
    /// Count of the caller's mergeable objects at creation. The copy's list is padded or cut to
    /// this length so that positions in a field name list line up with rows.
    /// </summary>
    private readonly int _mergeableCount;

    private readonly PendingDatabaseConnection? _pendingConnection;

    // op23接続コンバート不具合対策: 記録済みオブジェクトごとの、作者が直接作ったテキストオブジェクト中の最寄り外側
    // 結合要素インデックス。外側にテキストがなければ -1。
    private readonly IReadOnlyList<int> _parentTextRow;
    /// <summary>
    /// Path of the temporary LBX that every LoadClone reads; Dispose deletes it.
    /// </summary>
    private readonly string _tempFilePath;

    /// <summary>
    /// Field names used by the last Render. It is null right after a load, which makes NeedsReload
    /// report false.
    /// </summary>
    private string[]? _appliedFieldNames;

    // クローン上で使用する編集専用の ILbxObjectHandler。LoadClone() で生成し、
    // DB データをセットする。
    private ILbxObjectHandler? _handler;
    /// <summary>
    /// The copy's mergeable objects by row. An entry is null where the copy has fewer objects, or
    /// where Render excluded the row because its enclosing text is merged.
    /// </summary>
    private List<IPtObj> _previewObjs = [];

    private MergeFieldPreviewRenderer(string tempFilePath, DataTable databaseData, IReadOnlyList<int> parentTextRow,
        int mergeableCount, PendingDatabaseConnection? pendingConnection)
    {
        _tempFilePath = tempFilePath;
        _databaseData = databaseData;
        _parentTextRow = parentTextRow;
        _mergeableCount = mergeableCount;
        _pendingConnection = pendingConnection;
    }

    /// <summary>
    ///     本体ハンドラの現在状態をそのまま一時 LBX に保存し、それを読み直したクローンでレンダラーを生成する。
    ///     失敗した場合は null を返す。
    /// </summary>
    public static MergeFieldPreviewRenderer? Create(
        ILbxObjectHandler source,
        IReadOnlyList<IPtObj> mergeableObjs,
        IDirectoryPathService directoryPathService,
        PendingDatabaseConnection? pendingConnection = null)
    {
        string? tempPath = null;
        try
        {
            var lbx = source.Lbx;
            var directoryPath = directoryPathService.GetSharedTempDirPath(SharedDirType.PrintPreview);
            // The millisecond timestamp keeps names from repeated previews apart in the shared
            // directory.
            var name = $"mfp-{DateTime.Now:yyyyMMddHHmmssfff}.lbx";
            tempPath = Path.Combine(directoryPath, name);
            if (!lbx.Save(tempPath))
                return null;

            // op23不具合対策: 記録済みオブジェクトごとの,作者が直接作ったテキストオブジェクト中の
            // 最寄り外側結合要素インデックスを,保存前の生きた親子関係から,レイアウト順全行と同じ
            // 規則で写像する(行は結合可能オブジェクト行と一致する)
            var parentTextRow = BuildParentTextRows(lbx.GetPtObjects());

            // A pending connection's data takes precedence over the live handler's DatabaseData.
            var renderer = new MergeFieldPreviewRenderer(tempPath,
                pendingConnection?.Data ?? source.DatabaseData.Value, parentTextRow, mergeableObjs.Count,
                pendingConnection);
            // If the copy cannot be loaded, Dispose removes the temporary file before null is
            // returned.
            if (!renderer.LoadClone())
            {
                renderer.Dispose();
                return null;
            }

            return renderer;
        }
        catch
        {
            // Any exception, including one from saving, ends in null once the temporary file is
            // removed (if a path was built).
            DeleteTempFile(tempPath);
            return null;
        }
    }

    /// <summary>
    ///     保存済み一時 LBX を別インスタンスで読み直し、編集専用の<see cref="ILbxObjectHandler" />を
    ///     新規生成してデータベース情報を設定した上で、結合可能オブジェクトを記録する。
    /// </summary>
    private bool LoadClone()
    {
        ((IDisposable?)_handler)?.Dispose();
        // The previous copy is disposed and cleared first, so a failed reload leaves _handler null
        // and Render returns no image.
        _handler = null;

        ILbxObjectHandler? clone = null;
        try
        {
            var lbx = LbxFactory.CreateFromPath(_tempFilePath);
            var resolutions = lbx.GetCurrentPrinterResolutionList();
            // A layout with no printer resolutions cannot be rendered, and false makes Create or
            // Render give up.
            if (resolutions.Length == 0)
                return false;
            // A square resolution (equal width and height) is preferred; otherwise the first
            // listed one is used.
            var resolution = resolutions.FirstOrDefault(x => x.Width == x.Height);
            if (resolution == default)
                resolution = resolutions.First();
            lbx.GetLayoutSheet().PrinterResolution = resolution;

            var ptCanvas = PtCanvasFactory.Create("", "", "");
            var undoManager = new UndoManager(lbx);

            var clipboardService = new ClipboardService();
            var heavyProcessService = new HeavyProcessService();
            clone = LbxObjectHandlerFactory.Create(lbx, ptCanvas, undoManager, clipboardService, heavyProcessService);

            // 保存前の接続がある場合は、接続情報ごとデータベースを設定する。
            if (_pendingConnection is not null)
                clone.SetDatabaseData(_databaseData, _pendingConnection.FilePath, _pendingConnection.SheetName,
                    _pendingConnection.UseFirstRowAsHeader, true);
            else
                clone.DatabaseData.Value = _databaseData;

            // Padding example: with 5 recorded objects and only 3 found in the copy, rows 3 and 4
            // hold null and Render skips them.
            var clonedAll = clone.GetMergeableObjs();
            var restored = new List<IPtObj>(_mergeableCount);
            for (var i = 0; i < _mergeableCount; i++)
                restored.Add(i < clonedAll.Count ? clonedAll[i] : null!);

            _handler = clone;
            _previewObjs = restored;
            _appliedFieldNames = null;
            return true;
        }
        catch
        {
            ((IDisposable?)clone)?.Dispose();
            _handler = null;
            return false;
        }
    }

    /// <summary>
    ///     結合可能オブジェクトと同じ規則でオブジェクトを走査し、結合可能オブジェクトごとに、
    ///     それを包む最寄り外側のテキストオブジェクトの行番号(なければ -1)を並べた配列を返す。
    /// </summary>
    private static int[] BuildParentTextRows(IPtObj[]? topLevelObjs)
    {
        var parentTextRows = new List<int>();

        // Visits objects recursively in document order. Each assignable object appends the row of
        // its nearest enclosing assignable text, so the list index equals the object's own row.
        void Walk(IPtObj[]? objs, bool insideTable, int enclosingTextRow)
        {
            if (objs is null)
                return;

            foreach (var obj in objs)
            {
                // Empty, unmerged text inside a table cell is skipped together with its inner
                // objects, so it takes no row.
                if (obj is ITextObj && insideTable && string.IsNullOrEmpty(obj.Text) && !obj.IsDbMerge)
                    continue;

                var isTargetAssignable = obj.CanEdit && obj.LinkState != LinkStatus.Linked
                                                     && (obj is ITextObj or IBarcodeObj or IArrangeObj);

                var index = -1;
                if (isTargetAssignable)
                {
                    // Rows are numbered in visit order, so a parent text gets its row before its
                    // inner objects. For example, a top-level text holding one barcode yields [-1,
                    // 0].
                    index = parentTextRows.Count;
                    parentTextRows.Add(enclosingTextRow);
                }

                // Inner objects of an assignable text see this text's row. A text that is not
                // assignable passes -1, so no enclosure is inherited from further out.
                if (obj is ITextObj textObj)
                    Walk(textObj.GetInnerObjects(), false, isTargetAssignable ? index : -1);

                // Table cells and group members start again at -1. Cells are flagged as inside a
                // table, and groups keep the current flag.
                var table = obj.AsTableObj();
                if (table is not null)
                    Walk(table.GetAllCellObjects(), true, -1);

                if (obj is IGroupObj groupObj)
                    Walk(groupObj.GetPtObjects(), insideTable, -1);
            }
        }

        Walk(topLevelObjs, false, -1);
        return parentTextRows.ToArray();
    }


    /// <summary>
    ///     クローンの結合可能オブジェクトに<paramref name="fieldNames" />の各結合フィールドを
    ///     <see cref="ILbxObjectHandler.MergeField(IDictionary{IPtObj,string},bool)" />で一度に適用し、
    ///     <paramref name="recordIndex" />行目のデータを表示するプレビュー画像を生成する。
    /// </summary>
    /// <remarks>
    ///     前回結合していたフィールドが空に戻された場合は、クローンを読み直してから再生成する。
    /// </remarks>
    public (BitmapImage? Image, IReadOnlyList<OverlayRect> Rects) Render(IReadOnlyList<string> fieldNames,
        int recordIndex)
    {
        // op23不具合対策: 記録済みオブジェクトごとの,作者が直接作ったテキストオブジェクト中の最寄り外側結合要素
        // インデックスとそれが埋まっているかを,この呼び出しでの現在の結合フィールドから判定する
        bool ParentMerged(int i) => _parentTextRow[i] >= 0
                                    && _parentTextRow[i] < fieldNames.Count
                                    && !string.IsNullOrEmpty(fieldNames[_parentTextRow[i]]);

        // The copy is reloaded when none exists yet or when a field applied last time is now
        // empty. A cleared field is handled by starting again from the saved file, not by applying
        // an empty name.
        if (_handler is null || NeedsReload(fieldNames))
        {
            if (!LoadClone())
                return (null, []);
        }

        var mergeField = new Dictionary<IPtObj, string>();
        // Rows and names are paired up to the shorter list, and rows whose enclosing text is
        // itself merged are left out. Example: names ["", "Price"] with _parentTextRow [-1, 0]
        // give row 0 "" and row 1 "Price", because row 1's parent name is empty.
        for (var i = 0; i < _previewObjs.Count && i < fieldNames.Count; i++)
        {
            var obj = _previewObjs[i];
            if (obj is null || ParentMerged(i))
                continue;
            mergeField[obj] = fieldNames[i];
        }

        // 表示するレコードを設定する。
        _handler!.Lbx.DatabaseRecordNo = recordIndex >= 0 ? recordIndex + 1 : 0;
        // The record number set just above is 1-based, so index 2 becomes 3 and a negative index
        // becomes 0. Date and time data are refreshed after the record is chosen.
        _handler.UpdateDateTimesData();

        _handler.MergeField(mergeField, false);

        // op23不具合対策: 親テキストが結合済みの対象はプレビュー対象から外す
        for (var i = 0; i < _previewObjs.Count; i++)
            if (_previewObjs[i] is not null && ParentMerged(i))
                _previewObjs[i] = null!;

        // The copy keeps later changes to the caller's list out of the next NeedsReload
        // comparison. Rows nulled above stay null until the next reload.
        _appliedFieldNames = fieldNames.ToArray();
        return LabelPreviewImageGenerator.Generate(_handler.Lbx, _previewObjs);
    }

    /// <summary>
    /// Compares only the overlapping range. For example, applied ["A","B"] followed by ["A",""]
    /// needs a reload, while ["A","B","C"], or filling a field that was empty, does not.
    /// </summary>
    private bool NeedsReload(IReadOnlyList<string> next)
    {
        if (_appliedFieldNames is null)
            return false;
        var n = Math.Min(next.Count, _appliedFieldNames.Length);
        for (var i = 0; i < n; i++)
            if (string.IsNullOrEmpty(next[i]) && !string.IsNullOrEmpty(_appliedFieldNames[i]))
                return true;
        return false;
    }

    public void Dispose()
    {
        ((IDisposable?)_handler)?.Dispose();
        DeleteTempFile(_tempFilePath);
    }

    private static void DeleteTempFile(string? filePath)
    {
        // No path means nothing was created. Delete errors are swallowed, so this cleanup does not
        // throw.
        if (string.IsNullOrEmpty(filePath))
            return;
        try
        {
            File.Delete(filePath);
        }
        catch
        {
        }
    }
}
