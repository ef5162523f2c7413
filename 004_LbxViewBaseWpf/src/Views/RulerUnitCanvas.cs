/*
 * Base canvas whose two properties, IsMm and UnitTextForegroundColor, both call the derived Render
 * when they change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// RulerUnitCanvasの基底クラス
/// </summary>
internal abstract class RulerUnitCanvas : Canvas
{
    public static readonly DependencyProperty IsMmProperty =
        DependencyProperty.Register(nameof(IsMm), typeof(bool), typeof(RulerUnitCanvas), new PropertyMetadata(true, ItemsSourceChanged));

    /// <summary>
    /// Unlike the brushes in RulerCanvas, a change of this brush redraws.
    /// </summary>
    public static readonly DependencyProperty UnitTextForegroundColorProperty =
        DependencyProperty.Register(nameof(UnitTextForegroundColor), typeof(Brush), typeof(RulerUnitCanvas),
            new PropertyMetadata(new SolidColorBrush(Colors.Gray), ItemsSourceChanged));

    #region Property

    public bool IsMm
    {
        get => (bool)GetValue(IsMmProperty);
        set => SetValue(IsMmProperty, value);
    }

    public Brush UnitTextForegroundColor
    {
        get => (Brush)GetValue(UnitTextForegroundColorProperty);
        set => SetValue(UnitTextForegroundColorProperty, value);
    }

    #endregion

    private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RulerUnitCanvas)d).Render();
    }

    /// <summary>
    /// Runs on each property change; the defaults in place at construction do not call it.
    /// </summary>
    public abstract void Render();
}
