using System;
using System.Reactive.Disposables;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

/// <summary>
/// State behind a ZoomControlView: the scale in percent and the plus/minus push triggers that
/// ZoomControlViewBehavior and MouseWheelZoomBehavior act on.
/// </summary>
public class ZoomControlViewModel : IDisposable
{
    private const int DefaultZoomPercent = 100;

    private readonly CompositeDisposable _disposables = new();
    private readonly Action<int> _saveZoomPercent;

    public ReactiveProperty<int> ScaleInPercent { get; }

    public ReactiveProperty<bool> RaisePlusButtonPushEvent { get; }

    public ReactiveProperty<bool> RaiseMinusButtonPushEvent { get; }

    /// <summary>
    /// A stored value of zero or less means nothing was saved yet, and the view starts at 100%.
    /// </summary>
    public ZoomControlViewModel(int initialZoomPercent, Action<int> saveZoomPercent)
    {
        _saveZoomPercent = saveZoomPercent;
        ScaleInPercent = new ReactiveProperty<int>(initialZoomPercent > 0 ? initialZoomPercent : DefaultZoomPercent).AddTo(_disposables);
        RaisePlusButtonPushEvent = new ReactiveProperty<bool>(false).AddTo(_disposables);
        RaiseMinusButtonPushEvent = new ReactiveProperty<bool>(false).AddTo(_disposables);
    }

    /// <summary>
    /// Stores the current scale as the latest zoom of this preview.
    /// </summary>
    public void Save()
    {
        _saveZoomPercent(ScaleInPercent.Value);
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
}
