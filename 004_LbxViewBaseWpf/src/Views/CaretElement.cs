/*
 * Draws a text caret as a filled rectangle that blinks by animating its own opacity, and paints it
 * only while the given view holds keyboard focus. SetCaretRect stores the rectangle and restarts
 * the blink when the caret was hidden or has moved. SetBlinkAnimation builds or reuses a repeating
 * opacity clock sized from the system blink time, then starts or stops it and sets Visibility to
 * match.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LbxViewBase.Wpf.Views;

public class CaretElement : FrameworkElement
{
    private AnimationClock _blinkAnimationClock;
    private readonly FrameworkElement _view;
    private Rect _rect;
    private static readonly Brush _caretBrushColor = new SolidColorBrush(Color.FromRgb(0x44, 0x44, 0x44));

    [DllImport("user32.dll")]
    private static extern uint GetCaretBlinkTime();

    public CaretElement(FrameworkElement view)
    {
        Visibility = Visibility.Hidden;
        _view = view;
    }

    public void SetCaretRect(Rect rect)
    {
        bool rectChanged = _rect != rect;
        _rect = rect;
        if (Visibility != Visibility.Visible || rectChanged)
        {
            SetBlinkAnimation(true, rectChanged);
        }

        InvalidateVisual();
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // Nothing is painted while the view lacks keyboard focus, even when Visibility is Visible.
        if (!_view.IsKeyboardFocused)
            return;
        drawingContext.DrawRectangle(_caretBrushColor, null, _rect);
    }

    public void SetBlinkAnimation(bool visible, bool positionChanged)
    {
        uint blinkTime = GetCaretBlinkTime();
        if (blinkTime > 0)
        {
            // The blink time covers one phase, so a full cycle is twice it; for example a blink
            // time of 500 gives a 1000 ms cycle, opaque for the first 500 ms and transparent for
            // the second.
            var duration = new Duration(TimeSpan.FromMilliseconds(blinkTime * 2));
            // A new clock is built only on first use or when the blink time has changed, so
            // repeated calls keep the running clock.
            if (_blinkAnimationClock == null || _blinkAnimationClock.Timeline.Duration != duration)
            {
                var animation = new DoubleAnimationUsingKeyFrames
                {
                    BeginTime = null,
                    RepeatBehavior = RepeatBehavior.Forever,
                };
                animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(1.0, TimeSpan.FromSeconds(0)));
                animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(0.0, TimeSpan.FromSeconds(duration.TimeSpan.TotalSeconds * 0.5)));
                animation.Duration = duration;
                Timeline.SetDesiredFrameRate(animation, 10);
                _blinkAnimationClock = animation.CreateClock();
                _blinkAnimationClock.Controller.Begin();
                ApplyAnimationClock(OpacityProperty, _blinkAnimationClock);
            }
        }
        else if (_blinkAnimationClock != null)
        {
            // With a blink time of zero the opacity animation is removed, so the caret no longer
            // blinks.
            ApplyAnimationClock(OpacityProperty, null);
            _blinkAnimationClock = null;
        }
        if (_blinkAnimationClock != null)
        {
            // Restarting after a move puts the caret back at the start of its opaque phase at
            // once.
            if (visible && (_blinkAnimationClock.CurrentState != ClockState.Active || positionChanged))
            {
                _blinkAnimationClock.Controller.Begin();
            }
            else if (!visible)
            {
                _blinkAnimationClock.Controller.Stop();
            }
        }
        Visibility = visible ? Visibility.Visible : Visibility.Hidden;
    }
}
