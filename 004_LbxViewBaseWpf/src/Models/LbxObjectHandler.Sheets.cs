/*
 * Manages layout sheets and brings stored object data into the LBX document. Each public change
 * first registers one undo point, then edits `_lbx`, then refreshes state. Add and duplicate run
 * their work inside `IgnoringRegisterUndoPointAction`, and both share `InnerAddSheet`, which
 * copies paper settings onto the new sheet. Sheet changes end in `SheetsChanged`, which reloads
 * `SheetNames` and calls `SelectedSheetChanged` to reset selection, refresh merge and date data,
 * and resync orientation, auto length and printer. Both import paths place objects, then call
 * `RelinkImportedFavoriteLinks` and `RenameImportedFavoriteObjects`, request a rerender and raise
 * `LabelSizeMayChanged`.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LibLbx;
using LbxViewBase.Wpf.Util;
using Prism.Mvvm;

namespace LbxViewBase.Wpf.Models

{
    /// <summary>
    /// LBXのシートとオブジェクトの操作を扱うクラス.
    /// </summary>
    partial class LbxObjectHandler : BindableBase, ILbxObjectHandler, IDisposable
    {
        #region ラベル印刷条件を司る処理

        #region LBX操作系（UIが直接聞かない部分を吸収）

        /// <summary>
        /// 現在のシートの用紙設定を引き継いでシートを追加する.
        /// </summary>
        private void InnerAddSheet()
        {
            // Every setting is captured before `LayoutSheetAdd`, because afterwards the same
            // accessors address the new sheet, as the `GetLayoutSheet` call after the add shows.
            string currentPrinterName = _lbx.CurrentPrinterName;
            int currentPrinterId = _lbx.CurrentPrinterId;
            int currentMediaId = _lbx.MediaId;
            bool currentIsPortrait = _lbx.IsPortrait;
            bool currentIsAutoLength = _lbx.IsAutoLength;
            Rectangle currentSheetRect = Rectangle.Empty;
            // The result is discarded; if the call leaves the rectangle at `Empty`, `paperLength`
            // becomes 0.
            _ = Lbx.GetSheetRect(ref currentSheetRect, true);

            ILayoutSheet currentLayoutSheet = Lbx.GetLayoutSheet();
            // Both values are taken along the feed axis. Example: a portrait 1000x300 sheet gives
            // `paperLength` 1000, and `orgInPaper` is its top margin.
            int paperLength = currentIsPortrait ? currentSheetRect.Height : currentSheetRect.Width;
            int orgInPaper = currentIsPortrait ? currentLayoutSheet.TopMargin : currentLayoutSheet.LeftMargin;
            byte multicolorMediaId = _lbx.MulticolorMediaId;

            // From here on, every setter applies to the newly added sheet.
            _lbx.LayoutSheetAdd();

            _lbx.ChangePrinter(currentPrinterName, (uint)currentPrinterId);
            _lbx.MediaId = currentMediaId;
            _lbx.IsPortrait = currentIsPortrait;
            _lbx.IsAutoLength = currentIsAutoLength;
            // The captured length is applied only to fixed-length sheets.
            if (!currentIsAutoLength)
            {
                _ = _lbx.ChangeLength(paperLength);
            }

            // isVertical false: the margin runs along the feed axis, where orgInPaper was read.
            _ = _lbx.ChangeMargin(orgInPaper, false);

            // All four margins are copied explicitly after `ChangeMargin`, so the new sheet ends
            // with exactly the source margins on every side.
            ILayoutSheet newLayoutSheet = _lbx.GetLayoutSheet();
            newLayoutSheet.LeftMargin = currentLayoutSheet.LeftMargin;
            newLayoutSheet.RightMargin = currentLayoutSheet.RightMargin;
            newLayoutSheet.TopMargin = currentLayoutSheet.TopMargin;
            newLayoutSheet.BottomMargin = currentLayoutSheet.BottomMargin;
            _lbx.MulticolorMediaId = multicolorMediaId;
        }
        #endregion LBX操作系

        /// <summary>
        /// シートを追加する.
        /// </summary>
        public void AddSheet()
        {
            // One undo point covers the whole add, and `SheetsChanged` then refreshes the sheet
            // list and the selected-sheet state.
            _undoManager.RegisterUndoPoint();

            _undoManager.IgnoringRegisterUndoPointAction(() =>
            {
                InnerAddSheet();
            });

            SheetsChanged();
        }

        /// <summary>
        /// シートを複製する.
        /// </summary>
        public void DuplicateSheet()
        {
            _undoManager.RegisterUndoPoint();

            _undoManager.IgnoringRegisterUndoPointAction(DuplicateSheet);

            SheetsChanged();

            return;

            void DuplicateSheet()
            {
                // Objects and cutlines are exported before `InnerAddSheet`, since afterwards these
                // getters read the new sheet.
                IPtObj[] originalObjects = _lbx.GetPtObjects();
                byte[] originalObjectsBuffer = _lbx.ExportObjects(originalObjects);
                int originalRegularCutline = _lbx.GetRegularCutline();
                int[] originalFreeCutlines = _lbx.GetFreeCutlines(false);

                InnerAddSheet();

                IPtObj[] newObjects = [];
                _ = _lbx.ImportObjects(originalObjectsBuffer, ref newObjects);

                // Objects are paired by index, which relies on the import returning them in export
                // order with at least as many entries as `originalObjects`.
                for (int i = 0; i < originalObjects.Length; i++)
                {
                    newObjects[i].ObjectName = originalObjects[i].ObjectName;
                }

                // A regular cutline of 0 or less is not copied.
                if (originalRegularCutline > 0)
                {
                    _lbx.SetRegularCutline(originalRegularCutline);
                }

                foreach (int cutlinePos in originalFreeCutlines)
                {
                    _lbx.AddFreeCutline(cutlinePos);
                }
            }
        }

        public void DeleteSheet()
        {
            _undoManager.RegisterUndoPoint();

            // Selection state is cleared before the sheet is deleted, so no selection refers to
            // objects of the removed sheet.
            InitState();

            _lbx.LayoutSheetDelete();

            SheetsChanged();
        }

        public void MoveSheetTo(int index)
        {
            _undoManager.RegisterUndoPoint();

            // The value is cast to `uint`, so callers must pass a non-negative index; for example,
            // -1 becomes 4294967295.
            _lbx.LayoutSheetMoveTo((uint)index);

            SheetsChanged();
        }

        public void SheetsChanged()
        {
            // The list is replaced wholesale from the document, then the newly current sheet's
            // state is refreshed.
            SheetNames.ClearAndAddRange(_lbx.GetLayoutSheetNameList());

            SelectedSheetChanged();
        }

        /// <summary>
        /// お気に入りをレイアウト末尾に挿入する.
        /// </summary>
        public void InsertFavoritesAtEnd(IEnumerable<byte[]> objectDataList)
        {
            _undoManager.RegisterUndoPoint();

            Rectangle sheetPrintableRect = Rectangle.Empty;
            _ = _lbx.GetPrintableRect(ref sheetPrintableRect);

            // Orientation comes from the cached `IsLbxPortrait` value, which
            // `SelectedSheetChanged` syncs from `_lbx`.
            bool isPortrait = IsLbxPortrait.Value;

            foreach (byte[] objectData in objectDataList)
            {
                // The snapshot is retaken on every pass, before the import. Each favorite is
                // therefore placed after everything already on the sheet, including favorites
                // inserted earlier in this loop.
                IPtObj[] orgPtObjs = [.. _lbx.GetPtObjects()];

                IPtObj[] objs = null;
                if (_lbx.ImportObjects(objectData, ref objs) && objs is { Length: > 0 })
                {
                    // These are the group's top-left corner, used to shift the whole group as a
                    // unit.
                    int objsPtX = objs.Min(o => o.Position.X);
                    int objsPtY = objs.Min(o => o.Position.Y);

                    // 上部シートから配置を続けるため、現在のオブジェクトの端から配置する.
                    // 横向きならX座標, 縦向きならY座標を更新する.
                    int basePtX;
                    int basePtY;
                    if (isPortrait)
                    {
                        basePtX = sheetPrintableRect.X;
                        // Example: portrait orientation, existing bottoms at 120 and 300,
                        // printable X of 10, group minimum (40,50). The base becomes (10,300), and
                        // every object gets `MoveTo(-30,250)`.
                        basePtY = orgPtObjs.Length > 0 ? orgPtObjs.Max(o => o.Position.Bottom) : sheetPrintableRect.Y;
                    }
                    else
                    {
                        basePtX = orgPtObjs.Length > 0 ? orgPtObjs.Max(o => o.Position.Right) : sheetPrintableRect.X;
                        basePtY = sheetPrintableRect.Y;
                    }

                    foreach (IPtObj obj in objs)
                    {
                        obj.MoveTo(basePtX - objsPtX, basePtY - objsPtY);
                    }

                    // Links are repaired before renaming, both only on the objects of this import.
                    RelinkImportedFavoriteLinks(objs);

                    RenameImportedFavoriteObjects(objs);
                }
            }

            IsRerenderRequired.Value = true;
            LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
            SetModified(false);
        }

        private void RenameImportedFavoriteObjects(IPtObj[] importedObjs)
        {
            foreach (IPtObj importedObj in PtObjectUtil.EnumerateAllPtObjects(importedObjs))
            {
                PtObjectUtil.SetObjectName(importedObj, _lbx);
            }
        }

        private void RelinkImportedFavoriteLinks(IPtObj[] importedObjs)
        {
            // 取り込んだオブジェクトのリンクを張り直す.
            // .同じLinkIdでリンク元とリンク先が揃っていれば, リンクを解除して再リンクする.
            // .グループ等の内側にあるリンク付きオブジェクトは, リンクを解除する.
            IPtObj[][] importedObjsHasLinkId = [..
                importedObjs.Where(o => o.LinkState != LinkStatus.None)
                .GroupBy(o => o.LinkId)
                .Where(g => g.Any(o => o.LinkState == LinkStatus.Destination) && g.Any(o => o.LinkState == LinkStatus.Source))
                .Select(g => g.OrderByDescending(o => o.LinkState == LinkStatus.Destination).ToArray())
            ];

            // `Except` removes the top-level objects, leaving only nested ones. Any nested object
            // with a link state is unlinked, not relinked.
            IPtObj[] importedObjsIncludeLinkId = [..
                PtObjectUtil.EnumerateAllPtObjects(importedObjs)
                    .Except(importedObjs)
                    .Where(o => o.LinkState != LinkStatus.None)
            ];

            if (importedObjsIncludeLinkId.Length > 0)
            {
                _lbx.LayoutUnLink(importedObjsIncludeLinkId);
            }

            // Only `LinkId` groups holding both a destination and a source are relinked,
            // destination first, because `OrderByDescending` on a bool puts true first. Example:
            // id 7 with dest, src, src becomes [dest, src, src], while an id with only sources is
            // left as imported.
            foreach (IPtObj[] linkedObjs in importedObjsHasLinkId)
            {
                _lbx.LayoutUnLink(linkedObjs);
                _lbx.LayoutLink(linkedObjs);
            }
        }

        /// <summary>
        /// クリック位置にオブジェクトを取り込む.
        /// </summary>
        /// <param name="dpCanvasPosition">クリック位置のデバイスピクセル座標.</param>
        /// <param name="objectDataList">取り込むオブジェクトのデータ.</param>
        public void ImportObjectsAtCanvasPosition(Point dpCanvasPosition, IEnumerable<byte[]> objectDataList)
        {
            // Without a converter, nothing is imported and no undo point is registered.
            if (_dpToLpConverter == null)
            {
                return;
            }

            Point lpCanvasPosition = _dpToLpConverter.Invoke(dpCanvasPosition);

            _undoManager.RegisterUndoPoint();

            bool isPortrait = IsLbxPortrait.Value;

            // These carry the end of the previous group, so successive favorites line up along one
            // axis, chosen by orientation, instead of all landing on the click point.
            int? xNextPosition = null;
            int? yNextPosition = null;

            foreach (byte[] objectData in objectDataList)
            {
                IPtObj[] objs = null;
                if (_lbx.ImportObjects(objectData, ref objs) && objs is { Length: > 0 })
                {
                    int objsPtX = objs.Min(o => o.Position.X);
                    int objsPtY = objs.Min(o => o.Position.Y);
                    int objsWidth = objs.Max(o => o.Position.Right) - objsPtX;
                    int objsHeight = objs.Max(o => o.Position.Bottom) - objsPtY;

                    // 置き換え先の座標.
                    int basePtX, basePtY;

                    // 縦向きなら上詰めで配置する.
                    // .Y座標が未設定なら, クリック位置のY座標.
                    if (isPortrait)
                    {
                        int ptX = Math.Max(lpCanvasPosition.X, 0);
                        // Negative positions are clamped to 0. Example: portrait, click (-20,100),
                        // first group 80 high. It is placed at (0,100) and the next group starts
                        // at Y 180, whatever the click's Y.
                        int ptY = Math.Max(yNextPosition ?? lpCanvasPosition.Y, 0);

                        basePtX = ptX - objsPtX;
                        basePtY = ptY - objsPtY;
                        yNextPosition = ptY + objsHeight;
                    }

                    // 横向きなら左詰めで配置する.
                    // .X座標が未設定なら, クリック位置のX座標.
                    else
                    {
                        int ptX = Math.Max(xNextPosition ?? lpCanvasPosition.X, 0);
                        int ptY = Math.Max(lpCanvasPosition.Y, 0);

                        basePtX = ptX - objsPtX;
                        basePtY = ptY - objsPtY;
                        xNextPosition = ptX + objsWidth;
                    }

                    foreach (IPtObj obj in objs)
                    {
                        // As in `InsertFavoritesAtEnd`, every object gets the same value: the
                        // target corner minus the group's top-left.
                        obj.MoveTo(basePtX, basePtY);
                    }

                    RelinkImportedFavoriteLinks(objs);

                    RenameImportedFavoriteObjects(objs);
                }
            }

            IsRerenderRequired.Value = true;
            LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
            SetModified(false);
        }

        /// <summary>
        /// 選択しているシートが変わると呼ばれる.
        /// </summary>
        private void SelectedSheetChanged()
        {
            //読み込み時に窓口状態を初期化
            InitState();

            //DBと紐付けしていたら、紐付けの情報を更新する
            UpdateMergeObjectsData();
            // Merge and date data are refreshed for the sheet now selected, after `InitState` has
            // cleared them when no database is set.
            UpdateDateTimesData();
            IsRerenderRequired.Value = true;
            // These flags mirror the current sheet. The import methods read `IsLbxPortrait`, so it
            // must be refreshed on every sheet change.
            IsLbxAutoLength.Value = _lbx.IsAutoLength;
            IsLbxPortrait.Value = _lbx.IsPortrait;

            //プリンター名の変更を通知する
            OnPrinterChanged(new PrinterChangedEventArgs(_lbx.CurrentPrinterName));
            SetModified(false);

            // Index and name notifications are raised last, after the rest of the sheet state is
            // already updated.
            RaisePropertyChanged(nameof(CurrentLayoutSheetIndex));
            RaisePropertyChanged(nameof(CurrentLayoutSheetName));
        }

        /// <summary>
        /// Stateを初期化する
        /// </summary>
        private void InitState()
        {
            //読み込み時に窓口状態を初期化
            if (CurrentState != ILbxObjectHandler.State.None)
            {
                // Selected objects and cells are cleared together, and only when a state other
                // than `None` was active.
                CurrentState = ILbxObjectHandler.State.None;
                SelectedObjects.Clear();
                SelectedCells.Clear();
            }

            // データベースが未設定なら、差し込みの情報をクリアする。
            if (string.IsNullOrEmpty(_lbx.DatabaseFileName))
            {
                // With no database file name, merge properties on all merged objects and on
                // date-time objects are cleared.
                ClearDbMergeProperty(GetAllMergedObjs());
                ClearMergedDateTimesProperty();
            }
        }
        #endregion ラベル印刷条件を司る処理

        #region 操作を司る処理

        #region C++から返される座標を制御するためにアクションをセットする処理

        /// <summary>
        /// テキストオブジェクトが作成された時のアクションをセットする.
        /// </summary>
        /// <param name="onTextCreated">テキスト枠サイズでテキストが設定されたときに実行するアクション.</param>
        /// <param name="onTextWithFreePositionCreated">フリー配置でテキストが設定されたときに実行するアクション.</param>
        public void SetActionOnTextCreated(Action<IPtObj> onTextCreated, Action<IPtObj> onTextWithFreePositionCreated)
        {
            // The callbacks are stored as given and replace any earlier ones.
            _onTextCreated = onTextCreated;
            _onTextWithFreePositionCreated = onTextWithFreePositionCreated;
        }

        /// <summary>
        /// セルの各種オブジェクトが作成された時のアクションをセットする.
        /// </summary>
        /// <param name="onCellTextCreated">テキスト枠サイズでテキストが設定されたときに実行するアクション.</param>
        public void SetActionOnCellTextCreated(Action<IPtObj> onCellTextCreated)
        {
            _onCellTextCreated = onCellTextCreated;
        }

        /// <summary>
        /// テキストとして「データベース連携」したオブジェクトが作成された時のアクションをセットする.
        /// </summary>
        /// <param name="onDatabaseTextCreated">テキスト枠サイズでテキストが設定されたときに実行するアクション.</param>
        public void SetActionOnDatabaseTextCreated(Action<IPtObj> onDatabaseTextCreated)
        {
            _onDatabaseTextCreated = onDatabaseTextCreated;
        }

        #endregion C++から返される座標を制御するためにアクションをセットする処理

        #endregion 操作を司る部分

        #region 移動方向

        private enum MovingDirection
        {
            Up,
            Down,
            Left,
            Right,
            Home,
            End
        }

        #endregion 移動方向
    }
}
