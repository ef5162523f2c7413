/*
 * Holds one immutable color-table entry: an id, a display name, RGB components, an option flag and
 * a comment, all set once by the constructor.
 */
namespace PrinoRa.Wpf.Model
{
    public class PtemctData
    {
        public int ColorId { get; }
        public string ColorName { get; }
        public int ColorR { get; }
        public int ColorG { get; }
        public int ColorB { get; }
        public PtemctOption Option { get; }
        public string Comment { get; }

        /// <summary>
        /// Arguments are stored as given, with no range or null checks.
        /// </summary>
        public PtemctData(int colorId, string colorName, int colorR, int colorG, int colorB, PtemctOption option, string comment)
        {
            ColorId = colorId;
            ColorName = colorName;
            ColorR = colorR;
            ColorG = colorG;
            ColorB = colorB;
            Option = option;
            Comment = comment;
        }
    }
}
