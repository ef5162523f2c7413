/*
 * Immutable description of one toolbar popup entry: the object kind it stands for, the name of its
 * icon resource and its display text.
 */
namespace PrinoRa.Wpf.Model
{
    public class PopupObjectInfo
    {
        public PopupObjectInfo(PopupObjectInfo.ObjectId id, string iconName, string text)
        {
            Id = id;
            IconResourceName = iconName;
            Text = text;
        }

        public ObjectId Id { get; }  
        public string IconResourceName { get; } 
        public string Text { get; }  

        /// <summary>
        /// Values are set explicitly, so reordering the members keeps their numbers.
        /// </summary>
        public enum ObjectId
        {
            Fixed_Text = 0,
            Horizontal_Text = 1,
            Vertical_Text = 2,
            Line = 3,
            Rectangle = 4,
            Rounded_Rectangle = 5,
            Ellipse = 6
        }
    }
}
