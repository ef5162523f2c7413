/*
 * Holds grid spacing in millimetres and inches together, with a shared default of 1 mm or 0.05
 * inch.
 */
namespace PrinoRa.Wpf.Model;

public class GridInterval
{
    public static readonly GridInterval Default = new()
    {
        Mm = 1.0,
        Inch = 0.05
    };

    public double Mm { get; init; }
    public double Inch { get; init; }
}
