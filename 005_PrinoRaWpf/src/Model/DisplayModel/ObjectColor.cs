/*
 * Immutable pairing of a numeric id with a System.Drawing color.
 */
using System.Drawing;

namespace PrinoRa.Wpf.Model.DisplayModel;

public class ObjectColor
{
    public int Id { get; }
    public Color Color { get; }
    public ObjectColor(int id, Color color)
    {
        Id = id;
        Color = color;
    }
}
