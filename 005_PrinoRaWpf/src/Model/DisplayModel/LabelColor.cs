/*
 * Immutable color entry that pairs a numeric id and a name with a System.Drawing color value.
 */
using System.Drawing;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class LabelColor
    {
        public int Id { get; }
        public string Name { get; }
        public Color Color { get; }
        public LabelColor(int id, string name, Color color)
        {
            Id = id;
            Name = name;
            Color = color;
        }
    }
}
