/*
 * Describes one ink-on-paper colour pairing: a name, the ink and paper colours, their display
 * names, and extra text for each. Both constructors unpack the colours the same way. The second
 * constructor reads every text value from native zero-terminated byte strings.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace LibLbx
{
	public class MediaColor : IDisposable
	{
		internal MediaColor(string name, uint ink_color, uint paper_color, string ink_color_name, string paper_color_name, string ink_addition, string paper_addition)
		{
			this.name = name;
			// The packed value holds red in its lowest byte, then green, then blue. The top byte
			// is ignored and alpha is always 255. For example, 0x00FF8000 gives red 0, green 128
			// and blue 255.
			this.inkColor = Color.FromArgb((byte)(ink_color & 255U), (byte)(ink_color >> 8 & 255U), (byte)(ink_color >> 16 & 255U));
			this.paperColor = Color.FromArgb((byte)(paper_color & 255U), (byte)(paper_color >> 8 & 255U), (byte)(paper_color >> 16 & 255U));
			this.inkColorName = ink_color_name;
			this.paperColorName = paper_color_name;
			this.inkAddition = ink_addition;
			this.paperAddition = paper_addition;
		}

		internal unsafe MediaColor(sbyte* name, uint ink_color, uint paper_color, sbyte* ink_color_name, sbyte* paper_color_name, sbyte* ink_addition, sbyte* paper_addition)
		{
			// Each pointer is read up to its terminating zero byte. The resulting managed strings
			// keep no tie to native memory after the constructor returns.
			this.name = new string(name);
			this.inkColor = Color.FromArgb((byte)(ink_color & 255U), (byte)(ink_color >> 8 & 255U), (byte)(ink_color >> 16 & 255U));
			this.paperColor = Color.FromArgb((byte)(paper_color & 255U), (byte)(paper_color >> 8 & 255U), (byte)(paper_color >> 16 & 255U));
			this.inkColorName = new string(ink_color_name);
			this.paperColorName = new string(paper_color_name);
			this.inkAddition = new string(ink_addition);
			this.paperAddition = new string(paper_addition);
		}

		private void Finalize()
		{
		}

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public Color InkColor
		{
			get
			{
				return this.inkColor;
			}
		}

		public Color PaperColor
		{
			get
			{
				return this.paperColor;
			}
		}

		public string InkColorName
		{
			get
			{
				return this.inkColorName;
			}
		}

		public string PaperColorName
		{
			get
			{
				return this.paperColorName;
			}
		}

		public string InkAddition
		{
			get
			{
				return this.inkAddition;
			}
		}

		public string PaperAddition
		{
			get
			{
				return this.paperAddition;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				this.Finalize();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		private string name;

		private Color inkColor;

		private Color paperColor;

		private string inkColorName;

		private string paperColorName;

		private string inkAddition;

		private string paperAddition;
	}
}
