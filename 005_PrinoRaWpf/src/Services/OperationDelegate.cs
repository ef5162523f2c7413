/*
 * Serves as a shared hub of reactive properties. Services use them to request view actions, such
 * as opening a file or showing error dialogs, and to hold view state such as panel expansion,
 * ruler, grid and mouse data. Every property is created in the constructor and added to one
 * CompositeDisposable, which the finalizer disposes. Zoom works through actions that the view
 * registers with the setters. Until an action is registered, ZoomInLbxView and ZoomOutLbxView do
 * nothing. The object list panel starts from the saved setting, and later changes are saved back
 * through the application info service.
 */
using LbxViewBase.Wpf.Interface;

using LbxViewBase.Wpf.Models;

using System.Drawing;

using System.Reactive.Disposables;

using System.Reactive.Linq;

using System.Windows.Input;

using PrinoRa.Wpf.Utils;

using Reactive.Bindings;

using Reactive.Bindings.Extensions;



namespace PrinoRa.Wpf.Services;



public class OperationDelegate : IOperationDelegate

{

    public ReactiveProperty<string> ShowRequested { get; }

    public ReactiveProperty<string> ShowOpenErrorRequested { get; }

    public ReactiveProperty<LbxEditErrorType> ShowEditErrorRequested { get; }

    public ReactiveProperty<bool> IsLeftPanelExpanded { get; }

    public ReactiveProperty<bool> IsRightPanelExpanded { get; }

    public ReactiveProperty<bool> IsObjectListPanelExpanded { get; }

    public ReactiveProperty<MouseWheelEventArgs> MouseWheelEventWithCtrl { get; }

    public ReactiveProperty<bool> IsRulerVisible { get; }

    public ReactiveProperty<bool> IsGridVisible { get; }

    public ReactiveProperty<bool> IsSnapToGridEnabled { get; }

    public ReactiveProperty<double> GridIntervalMm { get; }

    public ReactiveProperty<string> HighlightMergeField { get; }

    public ReactiveProperty<Point> MouseRightPosition { get; }



    private readonly CompositeDisposable _disposables = new CompositeDisposable();



    private Action? _zoomInLbxViewAction;

    private Action? _zoomOutLbxViewAction;



    public OperationDelegate(IApplicationInfoService applicationInfoService)

    {

        ShowRequested = new ReactiveProperty<string>().AddTo(_disposables);

        // Mode None makes every assignment notify, even when the same path is set twice in a row,
        // so each repeated open error raises its own dialog request.
        ShowOpenErrorRequested = new ReactiveProperty<string>("", mode: ReactivePropertyMode.None).AddTo(_disposables);

        ShowEditErrorRequested = new ReactiveProperty<LbxEditErrorType>(default(LbxEditErrorType), mode: ReactivePropertyMode.None).AddTo(_disposables);

        // DistinctUntilChanged suppresses a second notification when the same event args object is
        // assigned again.
        MouseWheelEventWithCtrl = new ReactiveProperty<MouseWheelEventArgs>(mode: ReactivePropertyMode.DistinctUntilChanged).AddTo(_disposables);

        IsRulerVisible = new ReactiveProperty<bool>(true, mode: ReactivePropertyMode.Default).AddTo(_disposables);

        IsGridVisible = new ReactiveProperty<bool>(false, mode: ReactivePropertyMode.Default).AddTo(_disposables);

        IsSnapToGridEnabled = new ReactiveProperty<bool>(false, mode: ReactivePropertyMode.Default).AddTo(_disposables);

        GridIntervalMm = new ReactiveProperty<double>().AddTo(_disposables);

        // Mode None lets the same field name be highlighted again by assigning it a second time.
        HighlightMergeField = new ReactiveProperty<string>(mode: ReactivePropertyMode.None).AddTo(_disposables);

        MouseRightPosition = new ReactiveProperty<Point>().AddTo(_disposables);

        IsLeftPanelExpanded = new ReactiveProperty<bool>(true, mode: ReactivePropertyMode.Default).AddTo(_disposables);

        IsRightPanelExpanded = new ReactiveProperty<bool>(true, mode: ReactivePropertyMode.Default).AddTo(_disposables);



        // With no saved state, the panel starts collapsed when the latest printer is a PT printer
        // and expanded otherwise; a missing model name is checked as an empty string.
        IsObjectListPanelExpanded = new ReactiveProperty<bool>(

            applicationInfoService.GetIsObjectListPanelExpanded() ?? !PrinterUtil.IsPTPrinter(applicationInfoService.GetLatestPrinterModelName() ?? ""),

            mode: ReactivePropertyMode.Default

        ).AddTo(_disposables);



        // Skip(1) drops the value raised on subscription, which is the initial value, so only
        // later changes are written back to the settings.
        IsObjectListPanelExpanded.Skip(1).Subscribe(isExpanded =>

        {

            applicationInfoService.UpdateIsObjectListPanelExpanded(isExpanded);

        }).AddTo(_disposables);

    }



    ~OperationDelegate()

    {

        _disposables.Dispose();

    }



    /// <summary>
    /// ShowRequested uses the default distinct mode, so setting the path and then clearing it makes
    /// each call a one-shot event. Without the reset, opening the same path twice would not fire.
    /// Subscribers also receive the empty string and must ignore it.
    /// </summary>
    public void Show(string filePath)

    {

        ShowRequested.Value = filePath; // イベント発火

        ShowRequested.Value = string.Empty; // イベント発火を元に戻す

    }



    /// <summary>

    /// ファイルオープンエラー通知を受けて動作する処理

    /// </summary>

    /// <param name="filePath"></param>

    public void ShowOpenErrorDialog(string filePath)

    {

        ShowOpenErrorRequested.Value = filePath; // イベント発火

    }



    public void ZoomInLbxView() => _zoomInLbxViewAction?.Invoke();

    public void ZoomOutLbxView() => _zoomOutLbxViewAction?.Invoke();



    /// <summary>
    /// Each call replaces the earlier action, so only the most recently registered zoom-in handler
    /// runs.
    /// </summary>
    public void SetZoomInLbxViewAction(Action action) => _zoomInLbxViewAction = action;

    public void SetZoomOutLbxViewAction(Action action) => _zoomOutLbxViewAction = action;

}
