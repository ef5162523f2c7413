/*
 * Bounds for object position and size in millimetres, inches and lbx integer units. Each inch
 * bound is the millimetre bound divided by 25.4 and rounded to two decimals: 3000 / 25.4 = 118.11
 * and -30 / 25.4 = -1.18.
 */
namespace PrinoRa.Wpf.Model;

public static class PtObjectPositionRestrictions
{
    public const double MinPositionX_mm = -30d;
    public const double MaxPositionX_mm = 3000d;
    public const double MinPositionY_mm = -30d;
    public const double MaxPositionY_mm = 3000d;
    /// <summary>
    /// Size bounds are symmetric around zero, so a negative width or height down to -3000 mm
    /// passes, while positions stop at -30 mm.
    /// </summary>
    public const double MinSizeWidth_mm = -3000d;
    public const double MaxSizeWidth_mm = 3000d;
    public const double MinSizeHeight_mm = -3000d;
    public const double MaxSizeHeight_mm = 3000d;

    public const double MinPositionX_inch = -1.18;
    public const double MaxPositionX_inch = 118.11;
    public const double MinPositionY_inch = -1.18;
    public const double MaxPositionY_inch = 118.11;
    public const double MinSizeWidth_inch = -118.11;
    public const double MaxSizeWidth_inch = 118.11;
    public const double MinSizeHeight_inch = -118.11;
    public const double MaxSizeHeight_inch = 118.11;

    public const int MinPositionX_lbx = -849;
    public const int MaxPositionX_lbx = 85039;
    public const int MinPositionY_lbx = -849;
    public const int MaxPositionY_lbx = 85039;
    public const int MinSizeWidth_lbx = -85039;
    public const int MaxSizeWidth_lbx = 85039;
    public const int MinSizeHeight_lbx = -85039;
    public const int MaxSizeHeight_lbx = 85039;
}
