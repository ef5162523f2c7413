/*
 * Exposes the label's length and width for display, read from the sheet rectangle of the handler's
 * Lbx and converted to millimetres or inches. Both stay at their defaults until
 * SubscribeSelectedObjectChanged supplies a handler. After that they are recomputed whenever
 * IsLbxPortrait emits and whenever IsMm is set to a new value, until Dispose ends the
 * subscription.
 */
using Prism.Mvvm;
using System.Drawing;
using LbxViewBase.Wpf.Util;
using System.Reactive.Disposables;

namespace LbxViewBase.Wpf.Models;

public class LbxLabelSizeProperty : BindableBase, IDisposable
{
    // CompositeDisposableを使用してリソースの解放
    private readonly CompositeDisposable _disposables = new();

    private bool _isMm;
    private double _labelLength;
    private double _labelWidth;

    private ILbxObjectHandler? _lbxObjectHandler;
    
    public bool IsMm
    {
        get => _isMm = true;
        set
        {
            if (Equals(_isMm, value)) return;
            SetProperty(ref _isMm, value);
            UpdateProperties();
        }
    }

    public double LabelLength
    {
        get => _labelLength; 
        private set => SetProperty(ref _labelLength, value);
    }

    public double LabelWidth
    {
        get => _labelWidth; 
        private set => SetProperty(ref _labelWidth, value);
    }

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        // Each call adds another subscription to the same disposable set, so calling it twice
        // leaves both active until Dispose.
        _lbxObjectHandler = handler;

        // This subscription is added to _disposables, so Dispose ends it.
        _disposables.Add(_lbxObjectHandler.IsLbxPortrait.Subscribe(_ => UpdateProperties()));

        UpdateProperties();
    }

    #region Disposalメソッドの追加

    // Disposal メソッドの実装 (CompositeDisposable の使用が重要)
    public void Dispose()
    {
        _disposables.Dispose();
    }

    #endregion

    // 表示用プロパティの更新処理
    public void UpdateProperties()
    {
        if (_lbxObjectHandler is null) return;

        System.Drawing.Rectangle sheetSize = Rectangle.Empty;
        // Length is taken from the sheet rectangle's width and width from its height.
        _lbxObjectHandler.Lbx.GetSheetRect(ref sheetSize);

        if (IsMm)
        {
            LabelLength = UnitConverter.ToMmFromLbxUnit(sheetSize.Width);
            LabelWidth  = UnitConverter.ToMmFromLbxUnit(sheetSize.Height);
        }
        else
        {
            LabelLength = UnitConverter.ToInchFromLbxUnit(sheetSize.Width);
            LabelWidth  = UnitConverter.ToInchFromLbxUnit(sheetSize.Height);
        }

        // A null property name tells bindings that every property may have changed, including IsMm
        // as well as the two sizes.
        RaisePropertyChanged(null);
    }
}
