/*
 * Builds a favorite entry from the objects selected in a layout handler. The selection is ordered
 * by its position in the document's object list and named after its earliest object. It is
 * exported to bytes and re-imported as temporary copies, which lose incomplete links and
 * database-merge settings and are shifted by their smallest X and Y before being exported again. A
 * PNG thumbnail is rendered from a temporary group or from the copies, and every temporary object
 * is removed before returning. A thumbnail failure only leaves the thumbnail null, while a failed
 * first export makes the whole result null.
 */
using LibLbx;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace PrinoRa.Wpf.Utils
{
    /// <summary>
    /// お気に入り登録用のオブジェクトエクスポートおよびプレビュー生成を行うユーティリティ。
    /// </summary>
    internal static partial class FavoriteObjectFactory
    {
        /// <summary>
        /// 複数オブジェクト合成サムネイルのターゲット最大ピクセル数。
        /// </summary>
        private const double CompositeThumbnailTargetPixels = 200.0;

        /// <summary>
        /// 選択オブジェクトから登録用データを作成します。
        /// </summary>
        /// <param name="handler">対象ハンドラー</param>
        /// <returns>生成されたお気に入りアイテム（失敗時は null）</returns>
        internal static FavoriteItem? CreateFromSelection(ILbxObjectHandler handler)
        {
            if (handler is null)
            {
                return null;
            }

            var allObjsInZOrder = handler.Lbx.GetPtObjects()
                .Reverse()
                .ToArray();

            // Sorting by descending index in the reversed list is the same as ascending order in
            // the original GetPtObjects list. A selected object that is not found gets index -1
            // and so sorts last.
            var selectedObjs = handler.SelectedObjects
                .OrderByDescending(o => Array.FindIndex(allObjsInZOrder, x => x.Equals(o)))
                .ToArray();

            // An empty selection yields null before anything is exported or imported.
            if (selectedObjs.Length == 0)
            {
                return null;
            }

            // The name is computed from the live selection before the copies are created. Its
            // object is the one earliest in GetPtObjects order, where an unmatched object's index
            // of -1 would sort first.
            var defaultBaseName = GetDefaultBaseName(GetBackmostObject(selectedObjs, handler));
            var (objectData, thumbnailData) = ExportAndRender(selectedObjs, handler);

            // Only export failure voids the entry; a null thumbnail still produces an item.
            if (objectData is null)
            {
                return null;
            }

            return new FavoriteItem
            {
                Name = defaultBaseName,
                ObjectData = objectData,
                ThumbnailData = thumbnailData
            };
        }

        /// <summary>
        /// 登録初期ベース名を生成します（単一テキストなら本文、それ以外は種別名）。
        /// </summary>
        internal static string GetDefaultBaseName(IPtObj refObj)
        {
            if (refObj is ITextObj textObj)
            {
                // Whitespace-only text counts as empty and falls through to the type name, so a
                // text object reading "  " is named "Text".
                var text = textObj.Text?.Trim() ?? string.Empty;
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }

            return GetObjectTypeName(refObj);
        }

        /// <summary>
        /// 選択オブジェクトのうち最も背面（Zオーダー最下位）のオブジェクトを返します。
        /// </summary>
        /// <param name="selectedObjs">選択オブジェクト配列</param>
        /// <param name="handler">ハンドラー</param>
        /// <returns>最背面オブジェクト</returns>
        private static IPtObj GetBackmostObject(IPtObj[] selectedObjs, ILbxObjectHandler handler)
        {
            var allInZOrder = handler.Lbx.GetPtObjects().ToArray();
            return selectedObjs
                .OrderBy(o => Array.FindIndex(allInZOrder, x => x.Equals(o)))
                .First();
        }

        /// <summary>
        /// オブジェクトの表示用タイプ名を返します。
        /// </summary>
        private static string GetObjectTypeName(IPtObj obj)
        {
            // Any type not listed, including unknown enum values, is labelled "Object".
            return ObjectSettingTabSwitcher.GetPtObjectType(obj) switch
            {
                PtObjectType.Text => "Text",
                PtObjectType.Frame => "Frame",
                PtObjectType.ClipArt => "Symbol",
                PtObjectType.Image => "Image",
                PtObjectType.Table => "Table",
                PtObjectType.Cell => "Cell",
                PtObjectType.Barcode => "Barcode",
                PtObjectType.Shape => "Shape",
                PtObjectType.DateTime => "Date & Time",
                PtObjectType.ArrangeText => "Arranged Text",
                PtObjectType.Cable => "Cable",
                PtObjectType.Group => "Group",
                _ => "Object"
            };
        }

        /// <summary>
        /// 選択オブジェクトを原点基準へ正規化して export し、サムネイルも生成します。
        /// </summary>
        private static (string? objectData, string? thumbnailData) ExportAndRender(IPtObj[] selectedObjs, ILbxObjectHandler handler)
        {
            // The exported bytes serve both as the source for the temporary copies and as the
            // fallback payload when normalization cannot run.
            var exported = handler.Lbx.ExportObjects(selectedObjs);
            if (exported is null)
            {
                return (null, null);
            }

            IPtObj[]? tempObjs = null;
            // When the import fails or produces nothing, the original selection is rendered and
            // its unshifted export is returned as is.
            if (!handler.Lbx.ImportObjects(exported, ref tempObjs) || tempObjs is null || tempObjs.Length == 0)
            {
                // 正規化に失敗した場合は元の export データをそのまま返す
                var thumbnail = SafeRenderThumbnail(() => selectedObjs.Length > 1
                    ? GenerateCompositeThumbnail(selectedObjs)
                    : GenerateSingleThumbnail(selectedObjs[0]));
                return (Convert.ToBase64String(exported), thumbnail);
            }

            // This is assigned inside the thumbnail lambda. Because SafeRenderThumbnail runs the
            // lambda synchronously, it is already set when the finally block checks it.
            IGroupObj? group = null;
            try
            {
                // Links are fixed before database-merge clearing and shifting, so the second
                // export carries all three changes.
                NormalizeFavoriteLinks(handler, tempObjs);
                ClearDbMerge(tempObjs);

                // For example, copies at X 30 and 50 and Y 12 and 40 give minX 30 and minY 12, so
                // each copy receives MoveTo(-30, -12).
                var minX = tempObjs.Min(o => o.Position.X);
                var minY = tempObjs.Min(o => o.Position.Y);
                foreach (var obj in tempObjs)
                {
                    obj.MoveTo(-minX, -minY);
                }

                // If the second export returns null, the unshifted original bytes are used
                // instead.
                string normalizedData = Convert.ToBase64String(handler.Lbx.ExportObjects(tempObjs) ?? exported);

                var thumbnailTemp = SafeRenderThumbnail(() =>
                {
                    if (tempObjs.Length == 1)
                    {
                        return GenerateSingleThumbnail(tempObjs[0]);
                    }

                    // 複数オブジェクトの場合はグループ化してからレンダリング
                    var groupObj = handler.Lbx.AddNewObject(ObjectType.Group, Rectangle.Empty, false, false);
                    // The group is recorded only after Group succeeds, so the finally block never
                    // ungroups a group that holds nothing.
                    if (groupObj is IGroupObj ig && ig.Group(tempObjs))
                    {
                        group = ig;
                        group.UpdateSize();
                        return GenerateSingleThumbnail(group);
                    }

                    // A group object that was created but failed to group is removed at once,
                    // because the finally block does not track it.
                    if (groupObj is not null)
                    {
                        SafeRemove(handler, groupObj);
                    }

                    return GenerateCompositeThumbnail(tempObjs);
                });

                return (normalizedData, thumbnailTemp);
            }
            finally
            {
                // グループ解除
                if (group is not null)
                {
                    // Ungrouping runs before the copies are removed, and any error is ignored so
                    // that cleanup continues.
                    try { group.UngroupAndDelete(); }
                    catch (Exception) { }
                }

                // 一時生成オブジェクトを削除
                foreach (var obj in tempObjs)
                {
                    // Each top-level copy is removed even when the export or the rendering threw.
                    SafeRemove(handler, obj);
                }
            }
        }

        /// <summary>
        /// 一時オブジェクトのリンク状態を正規化します（親子が揃ったリンクのみ維持）。
        /// </summary>
        private static void NormalizeFavoriteLinks(ILbxObjectHandler handler, IPtObj[] tempObjs)
        {
            // The flags passed here make the enumeration include nested objects, so links inside
            // groups are also unlinked later.
            var linkedObjs = PtObjectUtil.EnumerateAllPtObjects(tempObjs, true, false, false, true)
                .Where(o => o.LinkState != LinkStatus.None)
                .ToArray();

            // A link group is kept only if it holds at least one Parent and at least one Child. A
            // child whose parent was not selected ends up unlinked.
            bool IsComplete(IGrouping<int, IPtObj> g) =>
                g.Any(o => o.LinkState == LinkStatus.Parent) &&
                g.Any(o => o.LinkState == LinkStatus.Child);

            if (linkedObjs.Length == 0)
            {
                return;
            }

            // Unlike linkedObjs, this uses only top-level copies. Ordering by the Parent flag in
            // descending order puts the parent first in each array passed to LayoutLink.
            var groups = tempObjs
                .Where(o => o.LinkState != LinkStatus.None)
                .GroupBy(o => o.LinkId)
                .Where(IsComplete)
                .Select(g => g.OrderByDescending(o => o.LinkState == LinkStatus.Parent).ToArray())
                .ToList();

            // All links are cleared first, and only the complete groups are linked again.
            handler.Lbx.LayoutUnLink(linkedObjs);
            foreach (var group in groups)
            {
                handler.Lbx.LayoutLink(group);
            }
        }

        /// <summary>
        /// 本体テンプレートが無い状態でも表示可能なようにDB差し込み系設定を解除します。
        /// </summary>
        private static void ClearDbMerge(IPtObj[] tempObjs)
        {
            foreach (var obj in PtObjectUtil.EnumerateAllPtObjects(tempObjs, true, false, false, true))
            {
                // Only text, barcode and arranged-text objects have their merge property replaced
                // with a fresh DbMergeProperty, and only when IsDbMerge is set.
                if (obj is ITextObj or IBarcodeObj or IArrangeObj)
                {
                    if (obj.IsDbMerge)
                    {
                        obj.SetDbMergeProperty(new DbMergeProperty());
                    }
                }

                if (obj is IDateTimeObj dt)
                {
                    // The property is read, edited and written back through SetDateTimeProperty.
                    // The date offset source switches to Normal, and its field name is emptied.
                    var prop = dt.GetDateTimeProperty();
                    if (prop.AdditionPeriodSourceType == DateTimeAdditionPeriodSourceType.DatabaseField)
                    {
                        prop.AdditionPeriodSourceType = DateTimeAdditionPeriodSourceType.Normal;
                        prop.AdditionMergeFieldName = "";
                        dt.SetDateTimeProperty(prop);
                    }
                }
            }
        }

        /// <summary>
        /// Any exception thrown while rendering becomes a null thumbnail, so rendering problems
        /// never stop the export from being returned.
        /// </summary>
        private static string? SafeRenderThumbnail(Func<string?> render)
        {
            try { return render(); }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Removal errors are swallowed so that one failure does not stop the rest of the cleanup.
        /// </summary>
        private static void SafeRemove(ILbxObjectHandler handler, IPtObj obj)
        {
            try { handler.Lbx.Remove(obj); }
            catch (Exception) { }
        }

        /// <summary>
        /// 単一オブジェクトのサムネイル PNG を Base64 文字列で返します。
        /// </summary>
        private static string? GenerateSingleThumbnail(IPtObj obj)
        {
            // The thumbnail is requested at 60 by 60, and the stream is disposed when the method
            // exits.
            using var stream = ObjectThumbnailRenderer.CreateThumbnailStream(obj, 60, 60);
            if (stream is null)
            {
                return null;
            }

            var original = SaveBitmapUtil.GenerateBitmapPreview(stream, System.Windows.Media.Imaging.Rotation.Rotate0, 0);

            // A missing bitmap or one with zero width is treated as a failed render.
            if (original is null || original.PixelWidth == 0)
            {
                return null;
            }

            return EncodePng(BitmapFrame.Create(original));
        }

        /// <summary>
        /// BitmapFrame を PNG Base64 文字列にエンコードします。
        /// </summary>
        private static string? EncodePng(BitmapFrame frame)
        {
            // The single frame is encoded as PNG in memory, and the bytes are returned as Base64
            // text.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(frame);
            using var outStream = new MemoryStream();
            encoder.Save(outStream);
            return Convert.ToBase64String(outStream.ToArray());
        }
    }
}
