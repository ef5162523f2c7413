/*
 * Declares the rulers' shared dependency properties and ties redrawing to them. Setting
 * StartMargin, DrawingLength, LabelLength, Scale or IsMm calls the derived class's Render through
 * the ItemsSourceChanged callback. IsVertical and the three brush properties have no callback, so
 * changing them alone does not redraw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// RulerCanvasの基底クラス
/// 共通のDependencyProperty、メソッド、ライフサイクル管理
/// </summary>
internal abstract class RulerCanvas : Canvas
{
    #region Dependency Properties

    public static readonly DependencyProperty IsVerticalProperty =
        DependencyProperty.Register(nameof(IsVertical), typeof(bool), typeof(RulerCanvas), new PropertyMetadata(false));

    /// <summary>
    /// Defaults are margin 10, length 1000, label length 12, scale 1 and millimetres on. WPF calls
    /// the callback only when a value actually changes, not for these defaults.
    /// </summary>
    public static readonly DependencyProperty StartMarginProperty =
        DependencyProperty.Register(nameof(StartMargin), typeof(double), typeof(RulerCanvas), new PropertyMetadata(10.0, ItemsSourceChanged));

    public static readonly DependencyProperty DrawingLengthProperty =
        DependencyProperty.Register(nameof(DrawingLength), typeof(double), typeof(RulerCanvas), new PropertyMetadata(1000.0, ItemsSourceChanged));

    public static readonly DependencyProperty LabelLengthProperty =
        DependencyProperty.Register(nameof(LabelLength), typeof(double), typeof(RulerCanvas), new PropertyMetadata(12.0, ItemsSourceChanged));

    public static readonly DependencyProperty ScaleProperty =
        DependencyProperty.Register(nameof(Scale), typeof(double), typeof(RulerCanvas), new PropertyMetadata(1.0, ItemsSourceChanged));

    public static readonly DependencyProperty IsMmProperty =
        DependencyProperty.Register(nameof(IsMm), typeof(bool), typeof(RulerCanvas), new PropertyMetadata(true, ItemsSourceChanged));

    /// <summary>
    /// Each default brush is a single instance held in the metadata and shared by every ruler that
    /// doesn't set its own.
    /// </summary>
    public static readonly DependencyProperty LabelLengthColorProperty =
        DependencyProperty.Register(nameof(LabelLengthColor), typeof(Brush), typeof(RulerCanvas), new PropertyMetadata(new SolidColorBrush(Colors.White)));

    public static readonly DependencyProperty LineColorProperty =
        DependencyProperty.Register(nameof(LineColor), typeof(Brush), typeof(RulerCanvas), new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

    public static readonly DependencyProperty ScaleDisplayColorProperty =
        DependencyProperty.Register(nameof(ScaleDisplayColor), typeof(Brush), typeof(RulerCanvas), new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

    #endregion

    #region Properties

    public bool IsVertical
    {
        get => (bool)GetValue(IsVerticalProperty);
        set => SetValue(IsVerticalProperty, value);
    }

    public double StartMargin
    {
        get => (double)GetValue(StartMarginProperty);
        set => SetValue(StartMarginProperty, value);
    }

    public double DrawingLength
    {
        get => (double)GetValue(DrawingLengthProperty);
        set => SetValue(DrawingLengthProperty, value);
    }

    public double LabelLength
    {
        get => (double)GetValue(LabelLengthProperty);
        set => SetValue(LabelLengthProperty, value);
    }

    public double Scale
    {
        get => (double)GetValue(ScaleProperty);
        set => SetValue(ScaleProperty, value);
    }

    public bool IsMm
    {
        get => (bool)GetValue(IsMmProperty);
        set => SetValue(IsMmProperty, value);
    }

    public Brush LabelLengthColor
    {
        get => (Brush)GetValue(LabelLengthColorProperty);
        set => SetValue(LabelLengthColorProperty, value);
    }

    public Brush LineColor
    {
        get => (Brush)GetValue(LineColorProperty);
        set => SetValue(LineColorProperty, value);
    }

    public Brush ScaleDisplayColor
    {
        get => (Brush)GetValue(ScaleDisplayColorProperty);
        set => SetValue(ScaleDisplayColorProperty, value);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Runs on every change of a property that registered it, possibly during XAML loading while
    /// other properties still hold defaults. Render therefore has to cope with any mix of values.
    /// </summary>
    private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RulerCanvas)d).Render();
    }

    #endregion

    #region Abstract Methods

    /// <summary>
    /// Can run several times in a row as properties are set one by one.
    /// </summary>
    public abstract void Render();

    #endregion
}
