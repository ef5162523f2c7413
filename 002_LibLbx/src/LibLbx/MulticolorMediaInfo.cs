/*
 * Describes a multicolour medium: an id, short and long names, a number, and a table of colours.
 * The constructor fills every colour slot with black. Equals checks the colours by ARGB value
 * before the scalar fields.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace LibLbx
{
	public class MulticolorMediaInfo : IDisposable
	{
		public MulticolorMediaInfo()
		{
			this.id = 0;
			this.shortName = "";
			this.longName = "";
			this.number = 0;
			// MaxColorNumber is 3, so a new object has three black slots.
			this.rgbs = new Color[this.MaxColorNumber];
			int i = 0;
			if (0 < this.rgbs.Length)
			{
				do
				{
					this.rgbs[i] = Color.Black;
					i++;
				}
				while (i < this.rgbs.Length);
			}
		}

		private void Finalize()
		{
		}

		public byte Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public string ShortName
		{
			get
			{
				return this.shortName;
			}
			set
			{
				this.shortName = value;
			}
		}

		public string LongName
		{
			get
			{
				return this.longName;
			}
			set
			{
				this.longName = value;
			}
		}

		public int Number
		{
			get
			{
				return this.number;
			}
			set
			{
				this.number = value;
			}
		}

		public Color[] Rgbs
		{
			get
			{
				return this.rgbs;
			}
			// Stores the given array itself, and its length may differ from MaxColorNumber.
			set
			{
				this.rgbs = value;
			}
		}

		public int MaxColorNumber
		{
			get
			{
				return 3;
			}
		}

		public bool Equals(MulticolorMediaInfo other)
		{
			int i = 0;
			if (0 < this.rgbs.Length)
			{
				do
				{
					// ToArgb compares only the colour value, so a named colour and an equal plain
					// ARGB colour count as the same. The loop walks this object's slots, so other
					// needs at least as many.
					if (this.rgbs[i].ToArgb() != other.rgbs[i].ToArgb())
					{
						return false;
					}
					i++;
				}
				while (i < this.rgbs.Length);
			}
			return this.id == other.id && this.shortName == other.shortName && this.longName == other.longName && this.number == other.number;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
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

		private byte id;

		private string shortName;

		private string longName;

		private int number;

		private Color[] rgbs;
	}
}
