/*
 * Names the two orientations an insertion can take: horizontal or vertical.
 */
namespace PrinoRa.Wpf.Resources.Adorners;
public enum InsertionOrientation
{
    Horizontal,
    Vertical,
}
