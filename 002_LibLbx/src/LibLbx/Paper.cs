using System;

namespace LibLbx
{
	/// <summary>
	/// Read-only paper description. It can only be constructed by a subclass, and the fields are
	/// assigned only in unshown code.
	/// </summary>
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

		/// <summary>
		/// This returns the internal array itself, so callers can change its elements.
		/// </summary>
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

		/// <summary>
		/// Paper names, lengths, margins and colour list stay null or 0 until they are filled in.
		/// The default allows length changes.
		/// </summary>
		protected Paper()
		{
			this.type = PaperType.NoType;
			this.id = 0;
			this.canChangeLength = true;
		}

		protected virtual void Dispose(bool A_0)
		{
			if (A_0)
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
