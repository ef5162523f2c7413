/*
 * Contract for an object that exposes view state and requests as ReactiveProperty values: show
 * requests and error requests as strings or LbxEditErrorType, panel expansion flags, ruler, grid
 * and snap settings, a highlighted merge field, Ctrl+wheel events and a right-click position. It
 * also declares zoom-in and zoom-out commands and setters that take Action delegates for zooming.
 */
using System.Windows.Input;
using Reactive.Bindings;
using Drawing = System.Drawing;
using LbxViewBase.Wpf.Models;

namespace LbxViewBase.Wpf.Interface
{
    public interface IOperationDelegate
    {
        ReactiveProperty<string> ShowRequested { get; }
        ReactiveProperty<string> ShowOpenErrorRequested { get; }
        ReactiveProperty<LbxEditErrorType> ShowEditErrorRequested { get; }
        ReactiveProperty<bool> IsLeftPanelExpanded {get;}
        ReactiveProperty<bool> IsRightPanelExpanded {get;}
        ReactiveProperty<bool> IsObjectListPanelExpanded {get;}
        public void Show(string filePath);
        public void ShowOpenErrorDialog(string filePath);
        ReactiveProperty<MouseWheelEventArgs> MouseWheelEventWithCtrl { get; }
        ReactiveProperty<bool> IsRulerVisible { get; }
        ReactiveProperty<bool> IsGridVisible { get; }
        ReactiveProperty<bool> IsSnapToGridEnabled { get; }
        ReactiveProperty<double> GridIntervalMm { get; }
        ReactiveProperty<string> HighlightMergeField { get; }
        ReactiveProperty<Drawing::Point> MouseRightPosition { get; }

        void ZoomInLbxView();
        void ZoomOutLbxView();
        void SetZoomInLbxViewAction(Action action);
        void SetZoomOutLbxViewAction(Action action);
    }
}
