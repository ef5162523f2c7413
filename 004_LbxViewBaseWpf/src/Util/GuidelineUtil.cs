/*
 * Computes the snapping and alignment guides used while objects on a label are moved or resized,
 * working in integer LP coordinates. Grid snapping rounds a moved rectangle's edges or a resize
 * point to multiples of a possibly fractional interval, and NextGridStep gives a one-step move to
 * the next grid line. Alignment guides compare the dragged rectangle or point with the other
 * objects' rectangles and the label's printable area, and accept only targets within SnapDistance.
 * The two Render methods chain these steps: they collect rectangles through GetObjectRectsExcept,
 * pick guides, turn the guides into offsets, and then pass the guide positions to the handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LbxViewBase.Wpf.Models;
using LibLbx;

namespace LbxViewBase.Wpf.Util;

/// <summary>
/// ガイドライン計算に関する汎用ユーティリティクラス
/// </summary>
public class GuidelineUtil
{
    /// <summary>
    /// スナップ感度（30px）
    /// </summary>
    public const int SnapDistance = 30;

    /// <summary>
    /// オブジェクトのグリッドスナップ位置を計算
    /// </summary>
    /// <param name="currentPosition">現在のオブジェクト位置</param>
    /// <param name="lpDiff">現在の移動量</param>
    /// <param name="targetRect">移動後のオブジェクト矩形</param>
    /// <param name="gridIntervalLp">グリッドの間隔（LP単位）</param>
    /// <returns>グリッドスナップ後の移動量、グリッド距離</returns>
    public static (Point lpDiff, int? distanceX, int? distanceY) RenderMoveObjectGridSnap(Rectangle currentPosition, Point lpDiff, Rectangle targetRect, double gridIntervalLp)
    {
        // A zero or negative interval turns grid snapping off: the caller's move comes back
        // unchanged and no snapped position is reported.
        if (gridIntervalLp <= 0)
        {
            return (lpDiff, null, null);
        }

        // Each axis snaps whichever of its two edges needs the smaller correction, and a tie goes
        // to Left/Top. Example with interval 10: Left 23 and Right 58 round to 20 and 60, needing
        // −3 and +2, so Right wins with offset 2 and its snapped position 60 becomes distX.
        var (offsetX, distX) = SnapNearestEdge(targetRect.Left, targetRect.Right, gridIntervalLp);
        var (offsetY, distY) = SnapNearestEdge(targetRect.Top, targetRect.Bottom, gridIntervalLp);

        // The returned move is rebuilt from the target rectangle, not added to the incoming
        // lpDiff. With the example above and currentPosition.X 15, lpDiff.X becomes 23 + 2 − 15 =
        // 10.
        lpDiff.X = targetRect.X + offsetX - currentPosition.X;
        lpDiff.Y = targetRect.Y + offsetY - currentPosition.Y;

        return (lpDiff, distX, distY);
    }

    /// <summary>
    /// リサイズ時のポイント（X,Y独立）をグリッドにスナップする
    /// </summary>
    /// <param name="lpPoint">リサイズ後のポイント</param>
    /// <param name="gridIntervalLp">グリッドの間隔（LP単位）</param>
    /// <returns>グリッドスナップ後のポイント</returns>
    public static Point SnapResizePointToGrid(Point lpPoint, double gridIntervalLp)
    {
        // Each axis is rounded on its own, so a resize point lands on a grid intersection.
        if (gridIntervalLp <= 0)
        {
            return lpPoint;
        }

        return new Point(RoundToGrid(lpPoint.X, gridIntervalLp), RoundToGrid(lpPoint.Y, gridIntervalLp));
    }

    /// <summary>
    /// 2つのエッジのうち、グリッドに近い方のオフセットとエッジ位置を返す
    /// </summary>
    /// <param name="edgeA">一方のエッジ</param>
    /// <param name="edgeB">もう一方のエッジ</param>
    /// <param name="gridInterval">グリッドの間隔</param>
    /// <returns>最も近いエッジへのオフセットと、そのエッジのスナップ後の位置</returns>
    private static (int offset, int distance) SnapNearestEdge(int edgeA, int edgeB, double gridInterval)
    {
        // The offsets are signed (snapped minus original) and are compared by absolute value. The
        // tuple returned holds the signed offset and the snapped coordinate, not a distance.
        var snappedA = RoundToGrid(edgeA, gridInterval);
        var snappedB = RoundToGrid(edgeB, gridInterval);
        int distA = snappedA - edgeA;
        int distB = snappedB - edgeB;

        return Math.Abs(distA) <= Math.Abs(distB) ? (distA, snappedA) : (distB, snappedB);
    }

    /// <summary>
    /// 値をグリッド間隔に丸める（四捨五入）
    /// </summary>
    /// <param name="value">丸める値</param>
    /// <param name="gridInterval">グリッドの間隔</param>
    /// <returns>グリッド上の値</returns>
    private static int RoundToGrid(int value, double gridInterval)
    {
        // Rounding goes through a grid index, so fractional intervals work: value 23 with interval
        // 7.5 gives 3.07, which is index 3, and GridLineAt turns 22.5 into 23. Halves round away
        // from zero, so −15 with interval 10 gives index −2 and −20.
        return GridLineAt((int)Math.Round(value / gridInterval, MidpointRounding.AwayFromZero), gridInterval);
    }

    /// <summary>
    /// インデックスをグリッド線の座標に変換する
    /// </summary>
    private static int GridLineAt(int index, double gridInterval)
    {
        // Keeping the index-to-pixel conversion in this one place means RoundToGrid and StepToGrid
        // land on the same integer grid positions when the interval is fractional.
        return (int)Math.Round(index * gridInterval, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// 2つのエッジのいずれかから見て指定方向に移動する距離（1ステップ分）を返す。
    /// エッジがグリッド線から重なった位置にある場合も、次のグリッド線までの距離を返す。
    /// </summary>
    /// <param name="edgeA">一方のエッジ</param>
    /// <param name="edgeB">もう一方のエッジ</param>
    /// <param name="gridInterval">グリッドの間隔</param>
    /// <param name="forward">true:右／下へ, false:左／上へ</param>
    /// <returns>移動量(px)。0は不正値。</returns>
    public static int NextGridStep(int edgeA, int edgeB, double gridInterval, bool forward)
    {
        // Zero marks invalid input and cannot be confused with a real step, because StepToGrid
        // only returns a strictly positive distance.
        if (gridInterval <= 0)
        {
            return 0;
        }

        // The nearer edge decides the step. Example with interval 10 and edges 23 and 58: forward
        // gives min(7, 2) = 2; backward gives min(3, 8) = 3, returned as −3.
        int step = Math.Min(StepToGrid(edgeA, gridInterval, forward), StepToGrid(edgeB, gridInterval, forward));
        return forward ? step : -step;
    }

    /// <summary>
    /// 指定位置から指定方向に最も近いグリッド線までの絶対距離を返す。
    /// グリッド線上にある場合は、次のグリッド線までの距離を返す。
    /// </summary>
    private static int StepToGrid(int edge, double gridInterval, bool forward)
    {
        int sign = forward ? 1 : -1;
        // Forward starts at the grid line at or before the edge (floor), and backward starts at
        // the line at or after it (ceiling), so the first candidate is never past the edge in the
        // travel direction.
        int gridIndex = forward ? (int)Math.Floor(edge / gridInterval) : (int)Math.Ceiling(edge / gridInterval);

        int diff = sign * (GridLineAt(gridIndex, gridInterval) - edge);
        // diff is the distance in the travel direction. The loop walks one line at a time until
        // diff is strictly positive, which skips a line the edge already sits on. Example, forward
        // with interval 10 and edge 20: index 2 gives diff 0, so index 3 gives 10.
        while (diff <= 0)
        {
            gridIndex += sign;
            diff = sign * (GridLineAt(gridIndex, gridInterval) - edge);
        }

        return diff;
    }

    /// <summary>
    /// 最も近い整列ターゲットを取得する
    /// </summary>
    /// <param name="targets">ターゲット座標リスト</param>
    /// <param name="values">比較する値</param>
    /// <returns>最も近いターゲット正負(null:ターゲットなし)</returns>
    private static int? FindNearestTaget(List<int> targets, params int[] values)
    {
        // Every value is compared with every target. Only matches within SnapDistance (inclusive)
        // count, and the strict less-than keeps the first match found on a tie. The result is the
        // target coordinate itself, or null when the list is empty or nothing is in range.
        int? target = null;
        int distance = int.MaxValue;
        foreach (var value in values)
        {
            foreach (var t in targets)
            {
                int dist = Math.Abs(t - value);
                if (dist <= SnapDistance && dist < distance)
                {
                    distance = dist;
                    target = t;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// 指定した矩形と他の矩形の移動ガイドラインを取得
    /// </summary>
    /// <param name="rectangles">他のオブジェクトの矩形群</param>
    /// <param name="targetRect">対象の矩形</param>
    /// <returns>移動ガイドラインのX座標（nullは非表示）, Y座標（nullは非表示）</returns>
    public static (int? x, int? y) GetMoveObjectGuideline(IEnumerable<Rectangle> rectangles, Rectangle targetRect)
    {
        // Each rectangle adds one center (the width or height halved with integer division) to the
        // target lists and two outer edges to the object lists.
        var targetX = new List<int>();
        var targetY = new List<int>();
        var objectX = new List<int>();
        var objectY = new List<int>();

        foreach (var rect in rectangles)
        {
            targetX.Add(rect.Left + (rect.Width / 2));
            objectX.Add(rect.Left);
            objectX.Add(rect.Right);

            targetY.Add(rect.Top + (rect.Height / 2));
            objectY.Add(rect.Top);
            objectY.Add(rect.Bottom);
        }

        // A center-to-center match is tried first, and edge matching runs only when no center is
        // in range. Example: a rectangle at Left 100, Width 50 has center 125; the dragged one at
        // Left 90, Width 60 has center 120, which is 5 away, so x is 125.
        int? x = FindNearestTaget(targetX, targetRect.Left + (targetRect.Width / 2));
        x ??= FindNearestTaget(objectX, targetRect.Left, targetRect.Right);

        int? y = FindNearestTaget(targetY, targetRect.Top + (targetRect.Height / 2));
        y ??= FindNearestTaget(objectY, targetRect.Top, targetRect.Bottom);

        return (x, y);
    }

    /// <summary>
    /// 指定した矩形と他の矩形の移動ガイドラインを取得
    /// </summary>
    /// <param name="rectangles">他のオブジェクトの矩形群</param>
    /// <param name="targetPoint">対象のポイント</param>
    /// <returns>移動ガイドラインのX座標（nullは非表示）, Y座標（nullは非表示）</returns>
    public static (int? x, int? y) GetResizingObjectGuideline(IEnumerable<Rectangle> rectangles, Point targetPoint)
    {
        // Resizing aligns edges only: centers are not collected, and each coordinate of the point
        // is matched on its own.
        var targetX = new List<int>();
        var targetY = new List<int>();

        foreach (var rect in rectangles)
        {
            targetX.Add(rect.Left);
            targetX.Add(rect.Right);

            targetY.Add(rect.Top);
            targetY.Add(rect.Bottom);
        }

        int? x = FindNearestTaget(targetX, targetPoint.X);
        int? y = FindNearestTaget(targetY, targetPoint.Y);

        return (x, y);
    }

    /// <summary>
    /// 移動オブジェクトをx, yのどちらか1軸分ズラす
    /// </summary>
    /// <param name="selectRect">選択オブジェクトのRectangle</param>
    /// <param name="line">ズラすオブジェクトのオブジェクト座標</param>
    /// <param name="originalRect">一番最初にガイドラインを算出したタイミングのオブジェクトのRectangle</param>
    /// <returns>オブジェクトのズラし幅</returns>
    public static int GetMoveObjectOffset(Rectangle selectRect, int line, Rectangle originalRect, bool isVertical = true)
    {
        List<int> targets;
        List<int> originalPointList;
        // isVertical selects the X features; false selects the Y features. Both lists use the same
        // order (center, near edge, far edge), so one index pairs a feature of originalRect with
        // the same feature of selectRect.
        if (isVertical)
        {
            targets = [originalRect.Left + (originalRect.Width / 2), originalRect.Left, originalRect.Right];
            originalPointList = [selectRect.Left + (selectRect.Width / 2), selectRect.Left, selectRect.Right];
        }
        else
        {
            targets = [originalRect.Top + (originalRect.Height / 2), originalRect.Top, originalRect.Bottom];
            originalPointList = [selectRect.Top + (selectRect.Height / 2), selectRect.Top, selectRect.Bottom];
        }
        int? target = FindNearestTaget(targets, line);

        if (target != null)
        {
            //同じ座標に別オブジェクト見つけたら、タイマー切った時点と現在のオブジェクト座標の差分を記録して、その差分分ずらす
            return line - originalPointList[targets.IndexOf((int)target)];
        }
        // No feature of originalRect within SnapDistance of the line means no shift.
        return 0;
    }

    /// <summary>
    /// 除外オブジェクトを除いたラベル上の各オブジェクトの矩形を取得
    /// </summary>
    public static IEnumerable<Rectangle> GetObjectRectsExcept(LibLbx.IPtObj? ptObj, LibLbx.ILbx lbx)
    {
        Rectangle labelRect = Rectangle.Empty;
        // The label's printable area is appended after the objects, so the label bounds also serve
        // as alignment targets.
        lbx.GetPrintableRect(ref labelRect, true);

        List<IPtObj> ptObjList = lbx.GetPtObjects().ToList();
        if(ptObj != null)
        {
            // Exclusion uses Equals and removes every entry equal to ptObj; when ptObj is null
            // nothing is removed.
            ptObjList.RemoveAll(o => o.Equals(ptObj));
        }
        // Select and Append are deferred, so each Position is read when the sequence is
        // enumerated.
        return ptObjList.Select(o => o.Position).Append(labelRect);
    }

    /// <summary>
    /// 移動オブジェクトのガイド表示処理を行う
    /// </summary>
    /// <param name="ptObj">対象のオブジェクト</param>
    /// <param name="lpDiff">移動差分</param>
    /// <param name="originalRect">移動処理開始時のオブジェクト位置矩形</param>
    /// <param name="lbxObjectHandler">対象のオブジェクトを保持するハンドラー</param>
    /// <returns>ガイド調整後の移動差分</returns>
    public static Point RenderMoveObjectGuideline(IPtObj ptObj, Point lpDiff, Rectangle originalRect, ILbxObjectHandler lbxObjectHandler)
    {
        // Guides are chosen from originalRect, the rectangle at the start of the move, not from
        // the object's current position.
        var (guideX, guideY) = GetMoveObjectGuideline(GetObjectRectsExcept(ptObj, lbxObjectHandler.Lbx), originalRect);

        // On an axis with a guide, the incoming move is replaced by the offset that lines the
        // matching feature up with the guide. An axis without a guide keeps the caller's lpDiff.
        if (guideX != null)
        {
            lpDiff.X = GetMoveObjectOffset(ptObj.Position, (int)guideX, originalRect);
        }
        if (guideY != null)
        {
            lpDiff.Y = GetMoveObjectOffset(ptObj.Position, (int)guideY, originalRect, false);
        }

        lbxObjectHandler.UpdateGuidelinePosition(guideX, guideY);
        return lpDiff;
    }

    /// <summary>
    /// リサイズオブジェクトのガイド表示処理を行う
    /// </summary>
    /// <param name="ptObj">対象のオブジェクト</param>
    /// <param name="point">リサイズ後のオブジェクト座標</param>
    /// <returns>ガイドラインへのスナップ量</returns>
    public static Point RenderResizeObjectGuideline(IPtObj ptObj, Point point, ILbxObjectHandler lbxObjectHandler, Point? keepVector = null)
    {
        // The guides come from other objects' edges within SnapDistance of point. snapOffset is
        // the amount to add to point to reach them, and stays 0 on an axis with no guide.
        var (guideX, guideY) = GetResizingObjectGuideline(GetObjectRectsExcept(ptObj, lbxObjectHandler.Lbx), point);

        // スナップ値を計算（オブジェクト位置 + offset = ガイドライン位置 となるよう）
        Point snapOffset = new();

        if (guideX != null)
        {
            var offsetX = (int)guideX - point.X;

            // SnapDistance内なら適用（遠すぎる場合は適用しない）
            if (Math.Abs(offsetX) <= SnapDistance)
            {
                snapOffset.X = offsetX;
            }
        }

        if (guideY != null)
        {
            var offsetY = (int)guideY - point.Y;

            if (Math.Abs(offsetY) <= SnapDistance)
            {
                snapOffset.Y = offsetY;
            }
        }

        // 縦横比を維持して拡大縮小する際、円形にならないようにガイドラインに合わせて調整
        if (keepVector != null)
        {
            // キープする縦横比
            var (guideVectorX, guideVectorY) = ((int)keepVector.Value.X, (int)keepVector.Value.Y);

            // A zero component of keepVector marks an axis whose size is not changing, so that
            // axis's snap and guide are dropped.
            if (guideVectorX == 0 || guideVectorY == 0)
            {
                // 片方向だけサイズを変える場合
                if (guideVectorX == 0)
                {
                    snapOffset.X = 0;
                    guideX = null;
                }
                if (guideVectorY == 0)
                {
                    snapOffset.Y = 0;
                    guideY = null;
                }
            }
            else
            {
                // 縦横比を維持して拡大縮小する
                var (keepVectorX, keepVectorY) = (
                    (int)Math.Abs((double)snapOffset.Y * guideVectorX / guideVectorY) * Math.Sign(guideVectorX) * (snapOffset.Y > 0 == guideVectorY + snapOffset.Y > 0 ? 1 : -1),
                    (int)Math.Abs((double)snapOffset.X * guideVectorY / guideVectorX) * Math.Sign(guideVectorY) * (snapOffset.X > 0 == guideVectorX + snapOffset.X > 0 ? 1 : -1)
                );

                // ガイドラインに引っかかる場合
                if (snapOffset.X != 0 && snapOffset.Y != 0)
                {
                    // keepVectorX is the X offset that keeps keepVector's ratio for the Y snap,
                    // and keepVectorY is the same for the X snap. Both are truncated to int and
                    // signed from keepVector and the snap. Example: keepVector (20, 10) and snap
                    // (6, 4) give keepVectorX 8 and keepVectorY 3. When the pair is off-ratio, the
                    // larger derived offset replaces its own axis and that axis's guide is hidden,
                    // so the result is (8, 4) with only the Y guide shown.
                    if (snapOffset.X != keepVectorX || snapOffset.Y != keepVectorY)
                    {
                        // ガイドラインが引っかからない方向へは初期に取得したboxSizeと同じ比率で拡大縮小する
                        // 引っかかる方向は比率を維持しないのでどちらのオフセットを補正するか決める
                        if (Math.Abs(keepVectorX) < Math.Abs(keepVectorY))
                        {
                            snapOffset.Y = keepVectorY;
                            guideY = null;
                        }
                        else
                        {
                            snapOffset.X = keepVectorX;
                            guideX = null;
                        }
                    }
                }
                // どっちか引っかかる場合
                else
                {
                    // With only one axis snapped, the other axis is derived from it to keep the
                    // ratio: keepVector (20, 10) with an X snap of 6 gives Y 3. With neither axis
                    // snapped, both stay 0.
                    if (snapOffset.X != 0)
                    {
                        snapOffset.Y = keepVectorY;
                    }
                    else if (snapOffset.Y != 0)
                    {
                        snapOffset.X = keepVectorX;
                    }
                }
            }
        }

        // ガイドライン表示
        lbxObjectHandler.UpdateGuidelinePosition(guideX, guideY);

        // The result is an adjustment to add to point, not a position.
        return snapOffset;
    }
}
