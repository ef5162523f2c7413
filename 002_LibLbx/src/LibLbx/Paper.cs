/*
 * Describes one paper size as read-only values: its type, id, metric and inch names, length and
 * margin limits, colour list and multi-tape flag. Only the internal constructor fills it from a
 * catalogue record. The protected constructor leaves a typeless paper with id 0 whose length can
 * change.
 */
using System;

namespace LibLbx
{
	public class Paper : IDisposable
	{
		private void Finalize()
		{
		}

		public PaperType Type
		{
			get
			{
				return this.type;
			}
		}

		public ushort Id
		{
			get
			{
				return this.id;
			}
		}

		public string MmName
		{
			get
			{
				return this.mmName;
			}
		}

		public string InchName
		{
			get
			{
				return this.inchName;
			}
		}

		public bool CanChangeLength
		{
			get
			{
				return this.canChangeLength;
			}
		}

		public int MinLength
		{
			get
			{
				return this.minLength;
			}
		}

		public int MaxLength
		{
			get
			{
				return this.maxLength;
			}
		}

		public int MinCarryingDirectionMargin
		{
			get
			{
				return this.minCarryingDirectionMargin;
			}
		}

		public int MaxCarryingDirectionMargin
		{
			get
			{
				return this.maxCarryingDirectionMargin;
			}
		}

		public MediaColor[] MediaColorList
		{
			get
			{
				return this.mediaColorList;
			}
		}

		public bool IsMultiTape
		{
			get
			{
				return this.isMultiTape;
			}
		}

		public int BasePaperId
		{
			get
			{
				return this.basePaperId;
			}
		}

		protected Paper()
		{
			this.type = PaperType.NoType;
			this.id = 0;
			this.canChangeLength = true;
		}

		/// <summary>
		/// A paper of the engine's model catalogue; lengths and margins in LBX units.
		/// </summary>
		internal Paper(printsdk.PaperData paper) : this()
		{
			// A type name that matches no PaperType member, compared case-sensitively, falls back
			// to NoType instead of throwing.
			this.type = Enum.TryParse<PaperType>(paper.Type, out var paperType) ? paperType : PaperType.NoType;
			// The cast keeps only the low 16 bits, so an id of 65537 becomes 1 here, while
			// basePaperId keeps the full value.
			this.id = (ushort)paper.Id;
			this.mmName = paper.MmName;
			this.inchName = paper.InchName;
			// A fixed length of 0 marks a paper whose length can vary.
			this.canChangeLength = paper.Length == 0;
			this.minLength = paper.MinLength;
			this.maxLength = paper.MaxLength;
			this.minCarryingDirectionMargin = paper.MinMargin;
			// The upper margin is half the maximum length, rounded down; a maximum of 999 gives
			// 499.
			this.maxCarryingDirectionMargin = paper.MaxLength / 2;
			this.mediaColorList = new MediaColor[0];
			this.basePaperId = paper.Id;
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

		private PaperType type;

		private ushort id;

		private string mmName;

		private string inchName;

		private bool canChangeLength;

		private int minLength;

		private int maxLength;

		private int minCarryingDirectionMargin;

		private int maxCarryingDirectionMargin;

		private MediaColor[] mediaColorList;

		private bool isMultiTape;

		private int basePaperId;
	}
}
