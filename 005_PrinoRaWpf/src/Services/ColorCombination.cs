/*
 * Holds a paper color, an ink color and an optional overprint ink color, and converts them into
 * the string-based AddMediaColorCombination that AddMediaColorService stores.
 */
using System.Drawing;

namespace PrinoRa.Wpf.Services
{
	public class ColorCombination
	{
		public Color PaperColor { get; }
		public Color InkColor { get; }
		public Color? MultiInkColor { get; }

		public ColorCombination(Color paperColor,Color inkColor,Color? multiInkColor = null)
		{
			PaperColor = paperColor;
			InkColor = inkColor;
			MultiInkColor = multiInkColor;
		}

		//情報追加部分
		public AddMediaColorCombination ToGetColorCombination()
		{
			var result = new AddMediaColorCombination
			{
				NewInkColor = ColorToHex(InkColor),
				NewMultiColor = MultiInkColor == null ? null : ColorToHex((Color)MultiInkColor),
				NewPaperColor = ColorToHex(PaperColor),
				DisplayName = GetDisplayName()
			};

			return result;
		}

		private string ColorToHex(Color color)
		{
			// Alpha comes first; opaque red gives "#FFFF0000", the form the service parses back
			// with ColorConverter.
			return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
		}
		//リストへの表示名
		private string GetDisplayName()
		{
			// The service uses this name to decide between replacing and appending, so two
			// combinations with the same name overwrite each other.
			if (MultiInkColor is not null)
			{
				return $"{PaperColor.Name}({((Color)MultiInkColor!).Name})/{InkColor.Name}";
			}

			return $"{PaperColor.Name}/{InkColor.Name}";
		}
	}
}
