/*
 * Unit choice for general lengths: millimetres or inches.
 */
namespace PrinoRa.Wpf.ViewModels;
public enum GeneralUnit
{
    Mm,
    Inch,
}
