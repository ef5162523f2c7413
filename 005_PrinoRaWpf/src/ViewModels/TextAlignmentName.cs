/*
 * Text alignment names: left, center, right and equal, plus top, middle and bottom.
 */
namespace PrinoRa.Wpf.ViewModels;
public enum TextAlignmentName
{
    Left,
    Center,
    Right,
    Equal,
    Top,
    Middle,
    Bottom,
}
