using LibLbx;
using System;
using System.Drawing;

namespace LbxViewBase.Wpf.Models
{
    /// <summary>
    /// 個々のオブジェクトをリサイズするときのイベントメッセージ
    /// </summary>
    public class ObjectResizeEventArgs : EventArgs
    {
        /// <summary>
        /// 現在のサイズ
        /// </summary>
        public Rectangle OriginalSize { get; }

        /// <summary>
        /// 指定後のサイズ
        /// </summary>
        public Rectangle ResizedSize { get; }

        /// <summary>
        /// 指定している形状
        /// </summary>
        public ObjectResizeShapeType ShapeType { get; }

        /// <summary>
        /// イベントの作成
        /// </summary>
        /// <param name="originalSize">現在のサイズ</param>
        /// <param name="resizedSize">指定後のサイズ</param>
        /// <param name="shapeType">指定している形状</param>
        public ObjectResizeEventArgs(Rectangle originalSize, Rectangle resizedSize, ObjectResizeShapeType shapeType)
        {
            OriginalSize = originalSize;
            ResizedSize = resizedSize;
            ShapeType = shapeType;
        }
    }

    /// <summary>
    /// テープの白抜き四角を移動するときのイベントメッセージ
    /// </summary>
    public class RectResizeEventArgs : EventArgs
    {
        /// <summary>
        /// サイズ
        /// </summary>
        public Rectangle OriginalSize { get; }

        /// <summary>
        /// 指定後のサイズ
        /// </summary>
        public Rectangle ResizedSize { get; }

        /// <summary>
        /// 指定している形状
        /// </summary>
        public ObjectResizeShapeType ShapeType { get; }

        /// <summary>
        /// 現在のモードの状態
        /// </summary>
        public ILbxObjectHandler.TapeState CurrentTapeState { get; }

        /// <summary>
        /// イベントの作成
        /// </summary>
        /// <param name="originalSize">現在のサイズ</param>
        /// <param name="resizedSize">指定後のサイズ</param>
        /// <param name="shapeType">指定している形状</param>
        /// <param name="currentTapeState">実行している作業の状態</param>
        public RectResizeEventArgs(Rectangle originalSize, Rectangle resizedSize,
            ObjectResizeShapeType shapeType, ILbxObjectHandler.TapeState currentTapeState)
        {
            OriginalSize = originalSize;
            ResizedSize = resizedSize;
            ShapeType = shapeType;
            CurrentTapeState = currentTapeState;
        }
    }

    /// <summary>
    /// カットラインを移動するときのイベントメッセージ
    /// </summary>
    public class CutlineMoveEventArgs : EventArgs
    {
        /// <summary>
        /// カットラインの現在の位置
        /// </summary>
        public int OriginalPosition { get; }

        /// <summary>
        /// カットラインの指定後の位置
        /// </summary>
        public int MovedPosition { get; }

        /// <summary>
        /// 指定している形状
        /// </summary>
        public ObjectResizeShapeType ShapeType { get; }

        /// <summary>
        /// 現在のモードの状態
        /// </summary>
        public ILbxObjectHandler.CutlineState CurrentCutlineState { get; }

        /// <summary>
        /// イベントの作成
        /// </summary>
        /// <param name="originalPosition">カットラインの現在の位置</param>
        /// <param name="movedPosition">カットラインの指定後の位置</param>
        /// <param name="shapeType">指定している形状</param>
        /// <param name="currentCutlineState">実行している作業の状態</param>
        public CutlineMoveEventArgs(int originalPosition, int movedPosition,
            ObjectResizeShapeType shapeType, ILbxObjectHandler.CutlineState currentCutlineState)
        {
            OriginalPosition = originalPosition;
            MovedPosition = movedPosition;
            ShapeType = shapeType;
            CurrentCutlineState = currentCutlineState;
        }
    }

    /// <summary>
    /// Carries no data; the event itself is the signal.
    /// </summary>
    public class CutlineDoubleClickEventArgs : EventArgs
    {
    }

    /// <summary>
    /// This asks the view to scroll so that Rect is visible. If no mode is given, it aligns to the
    /// top-left.
    /// </summary>
    public class ObjectScrollRequestEventArgs : EventArgs
    {
        public Rectangle Rect { get; }
        public ObjectScrollMode ScrollMode { get; }

        /// <summary>
        /// scrollMode defaults to TopLeft when the caller omits it.
        /// </summary>
        public ObjectScrollRequestEventArgs(Rectangle rect, ObjectScrollMode scrollMode = ObjectScrollMode.TopLeft)
        {
            Rect = rect;
            ScrollMode = scrollMode;
        }
    }

    /// <summary>
    /// マウスオーバーイベント
    /// </summary>
    /// <remarks>
    /// 現在のマウス位置の直下にあるオブジェクトを引数にもつイベント.
    /// </remarks>
    public class ObjectMouseOverEventArgs : EventArgs
    {
        /// <summary>
        /// マウス直下のオブジェクト
        /// </summary>
        public IPtObj PtObj { get; }

        /// <summary>
        /// プロパティを置き換えたイベントの作成
        /// </summary>
        /// <param name="ptObj">マウス直下のオブジェクト</param>
        public ObjectMouseOverEventArgs(IPtObj ptObj)
        {
            PtObj = ptObj;
        }
    }
}
