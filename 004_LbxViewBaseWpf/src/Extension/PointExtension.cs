/*
 * Converts WPF double points to System.Drawing integer points by rounding, ties to even, and back.
 */
namespace LbxViewBase.Wpf.Extension;

public static class PointExtension
{
    public static System.Drawing.Point ToDPoint(this System.Windows.Point wp) =>
        new((int)Math.Round(wp.X), (int)Math.Round(wp.Y));

    public static System.Windows.Point ToWPoint(this System.Drawing.Point dp) =>
        new(dp.X, dp.Y);
}
