/*
 * Links a ZoomControlView's minus and plus buttons and its xScaleList selector to bindable
 * properties. The list's selected index is what holds the zoom. The buttons and the two push flags
 * move that index by one step, and a selection change writes the chosen value to ScaleInPercent. A
 * change to ScaleInPercent from outside selects the matching list item. The push flags act as
 * one-shot triggers: setting one to true moves the index once and resets it to false, so the next
 * true counts as a change again.
 */
using Microsoft.Xaml.Behaviors;
using PrinoRa.Wpf.Views;
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Resources.Behaviors;

public class ZoomControlViewBehavior : Behavior<ZoomControlView>
{
    /// <summary>
    /// Default 100. A value that is not one of the list items is ignored by ApplyScale, and the
    /// selection stays as it was.
    /// </summary>
    public static readonly DependencyProperty ScaleInPercentProperty =
        DependencyProperty.Register(
            nameof(ScaleInPercent),
            typeof(int),
            typeof(ZoomControlViewBehavior),
            new PropertyMetadata(100, OnScaleChanged));

    /// <summary>
    /// One-shot trigger: setting it to true moves one step up and the callback then resets it to
    /// false.
    /// </summary>
    public static readonly DependencyProperty RaisePlusButtonPushEventProperty =
        DependencyProperty.Register(
            nameof(RaisePlusButtonPushEvent),
            typeof(bool),
            typeof(ZoomControlViewBehavior),
            new PropertyMetadata(false, OnPlusButtonPushed));

    public static readonly DependencyProperty RaiseMinusButtonPushEventProperty =
        DependencyProperty.Register(
            nameof(RaiseMinusButtonPushEvent),
            typeof(bool),
            typeof(ZoomControlViewBehavior),
            new PropertyMetadata(false, OnMinusButtonPushed));

    public static readonly DependencyProperty IsPlusButtonEnabledProperty =
        DependencyProperty.Register(
            nameof(IsPlusButtonEnabled),
            typeof(bool),
            typeof(ZoomControlViewBehavior),
            new PropertyMetadata(true, OnIsPlusButtonEnabledChanged));

    public static readonly DependencyProperty IsMinusButtonEnabledProperty =
        DependencyProperty.Register(
            nameof(IsMinusButtonEnabled),
            typeof(bool),
            typeof(ZoomControlViewBehavior),
            new PropertyMetadata(true, OnIsMinusButtonEnabledChanged));

    /// <summary>
    /// Callbacks that run before the behaviour is attached skip their work, so the current scale
    /// and button states are copied here.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();
        this.AssociatedObject.xMinusButton.Click += OnMinusButtonClicked;
        this.AssociatedObject.xPlusButton.Click += OnPlusButtonClicked;
        this.AssociatedObject.xScaleList.SelectionChanged += OnScaleItemChanged;
        ApplyScale(this.ScaleInPercent);
        this.AssociatedObject.xPlusButton.IsEnabled = IsPlusButtonEnabled;
        this.AssociatedObject.xMinusButton.IsEnabled = IsMinusButtonEnabled;
    }

    private void ApplyScale(int scalePercent)
    {
        // IndexOf compares by value, so the items must be ints: with the list 50, 75, 100, a scale
        // of 100 finds index 2, while 110 gives −1 and nothing changes.
        var index = this.AssociatedObject.xScaleList.Items.IndexOf(scalePercent);
        if (index != -1)
        {
            this.AssociatedObject.xScaleList.SelectedIndex = index;
        }
    }

    protected override void OnDetaching()
    {
        this.AssociatedObject.xMinusButton.Click -= OnMinusButtonClicked;
        this.AssociatedObject.xPlusButton.Click -= OnPlusButtonClicked;
        this.AssociatedObject.xScaleList.SelectionChanged -= OnScaleItemChanged;
        base.OnDetaching();
    }

    private void OnMinusButtonClicked(object sender, RoutedEventArgs e)
    {
        DecreaseSelectedScale();
    }

    /// <summary>
    /// Stops at the last item: with 5 items, index 4 stays at 4.
    /// </summary>
    private void IncreaseSelectedScale()
    {
        // Upperボタンが押されたら、Comboboxの要素をひとつ下にシフトする
        if (this.AssociatedObject.xScaleList.SelectedIndex < this.AssociatedObject.xScaleList.Items.Count - 1)
        {
            this.AssociatedObject.xScaleList.SelectedIndex++;
        }
    }

    private void OnPlusButtonClicked(object sender, RoutedEventArgs e)
    {
        IncreaseSelectedScale();
    }

    /// <summary>
    /// Stops at index 0. If nothing is selected (index −1), nothing changes either.
    /// </summary>
    private void DecreaseSelectedScale()
    {
        // Downボタンが押されたら、Comboboxの要素をひとつ上にシフトする
        if (this.AssociatedObject.xScaleList.SelectedIndex > 0)
        {
            this.AssociatedObject.xScaleList.SelectedIndex--;
        }
    }

    /// <summary>
    /// Writing ScaleInPercent runs OnScaleChanged, which finds the index that is already selected,
    /// so the round trip ends there.
    /// </summary>
    private void OnScaleItemChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.AssociatedObject.xScaleList.SelectedItem is int scale)
        {
            this.ScaleInPercent = scale;
        }
    }

    public int ScaleInPercent
    {
        get => (int)GetValue(ScaleInPercentProperty);
        set => SetValue(ScaleInPercentProperty, value);
    }
    private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ZoomControlViewBehavior behavior
            && behavior.AssociatedObject != null
            && e.NewValue is int scale)
        {
            behavior.ApplyScale(scale);
        }
    }

    public bool RaisePlusButtonPushEvent
    {
        get => (bool)GetValue(RaisePlusButtonPushEventProperty);
        set => SetValue(RaisePlusButtonPushEventProperty, value);
    }
    private static void OnPlusButtonPushed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
        {
            var behavior = d as ZoomControlViewBehavior;
            behavior!.IncreaseSelectedScale();
            // Resetting to false runs this callback again with false, which does nothing; this
            // lets a binding set true again for the next step.
            behavior.RaisePlusButtonPushEvent = false;
        }
    }

    public bool RaiseMinusButtonPushEvent
    {
        get => (bool)GetValue(RaiseMinusButtonPushEventProperty);
        set => SetValue(RaiseMinusButtonPushEventProperty, value);
    }

    private static void OnMinusButtonPushed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
        {
            var behavior = d as ZoomControlViewBehavior;
            behavior!.DecreaseSelectedScale();
            behavior.RaiseMinusButtonPushEvent = false;
        }
    }

    public bool IsPlusButtonEnabled
    {
        get => (bool)GetValue(IsPlusButtonEnabledProperty);
        set => SetValue(IsPlusButtonEnabledProperty, value);
    }
    private static void OnIsPlusButtonEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // If the behaviour is not attached yet, the value is applied later in OnAttached.
        if ((d as ZoomControlViewBehavior)?.AssociatedObject?.xPlusButton == null)
        {
            return;
        }
        (d as ZoomControlViewBehavior)!.AssociatedObject.xPlusButton.IsEnabled = (bool)e.NewValue;
    }

    public bool IsMinusButtonEnabled
    {
        get => (bool)GetValue(IsMinusButtonEnabledProperty);
        set => SetValue(IsMinusButtonEnabledProperty, value);
    }
    private static void OnIsMinusButtonEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Same as the plus button: skipped until attached, then applied in OnAttached.
        if ((d as ZoomControlViewBehavior)?.AssociatedObject?.xMinusButton == null)
        {
            return;
        }
        (d as ZoomControlViewBehavior)!.AssociatedObject.xMinusButton.IsEnabled = (bool)e.NewValue;
    }
}
