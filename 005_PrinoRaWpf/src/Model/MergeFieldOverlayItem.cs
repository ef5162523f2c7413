/*
 * Holds one highlight frame drawn over a label object: the object, its name, its position among
 * merge fields, and a rectangle that views bind to. The rectangle and the highlight flag raise
 * change notifications through BindableBase. The object, name and index are fixed when the item is
 * built, and from outside only UpdateRect can move or resize the frame.
 */
using LibLbx;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

/// <summary>
///     光る枠1個。対象オブジェクトと、DB結合後の表示上の矩形（mm）
/// </summary>
public class MergeFieldOverlayItem : BindableBase
{
    private double _height;
    private bool _isHighlighted;
    private double _left;
    private double _top;
    private double _width;

    /// <summary>
    /// The constructor writes the backing fields directly, so building an item raises no
    /// property-change notifications.
    /// </summary>
    public MergeFieldOverlayItem(IPtObj ptObject, string objectName, double left, double top, double width,
        double height, int mergeFieldIndex)
    {
        PtObject = ptObject;
        ObjectName = objectName;
        _left = left;
        _top = top;
        _width = width;
        _height = height;
        MergeFieldIndex = mergeFieldIndex;
    }

    public IPtObj PtObject { get; }

    public string ObjectName { get; }

    public double Left
    {
        get => _left;
        private set => SetProperty(ref _left, value);
    }

    public double Top
    {
        get => _top;
        private set => SetProperty(ref _top, value);
    }

    public double Width
    {
        get => _width;
        private set => SetProperty(ref _width, value);
    }

    public double Height
    {
        get => _height;
        private set => SetProperty(ref _height, value);
    }

    /// <summary>
    ///     このオブジェクトが結合している結合フィールドの、レイアウト順の通常フィールド内インデックス(0始まり)。
    /// </summary>
    public int MergeFieldIndex { get; }

    public bool IsHighlighted
    {
        get => _isHighlighted;
        set => SetProperty(ref _isHighlighted, value);
    }

    /// <summary>
    ///     枠の矩形を更新する。
    /// </summary>
    public void UpdateRect(double left, double top, double width, double height)
    {
        // Each setter goes through SetProperty, so only coordinates that actually differ notify
        // listeners, and one update can raise up to four separate notifications.
        Left = left;
        Top = top;
        Width = width;
        Height = height;
    }
}
