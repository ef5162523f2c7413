/*
 * Holds a document's statistics as text: who saved it, the revision number, editing time, last
 * print, creation and last save, and the page count. Every value is a string, so numbers and times
 * are stored as given, with no parsing or range check.
 */
using System;

namespace LibLbx
{
	public class StatisticsInformation : IDisposable
	{
		public StatisticsInformation()
		{
			this.savedBy = "";
			this.revNum = "";
			this.editTime = "";
			// These two go through their property setters rather than the fields. This has the
			// same effect, because the setters only assign.
			this.LastPrint = "";
			this.CreateDate = "";
			this.lastSave = "";
			this.numPages = "";
		}

		private void Finalize()
		{
		}

		public string SavedBy
		{
			get
			{
				return this.savedBy;
			}
			set
			{
				this.savedBy = value;
			}
		}

		public string RevNum
		{
			get
			{
				return this.revNum;
			}
			set
			{
				this.revNum = value;
			}
		}

		public string EditTime
		{
			get
			{
				return this.editTime;
			}
			set
			{
				this.editTime = value;
			}
		}

		public string LastPrint
		{
			get
			{
				return this.lastPrint;
			}
			set
			{
				this.lastPrint = value;
			}
		}

		public string CreateDate
		{
			get
			{
				return this.createDate;
			}
			set
			{
				this.createDate = value;
			}
		}

		public string LastSave
		{
			get
			{
				return this.lastSave;
			}
			set
			{
				this.lastSave = value;
			}
		}

		public string NumPages
		{
			get
			{
				return this.numPages;
			}
			set
			{
				this.numPages = value;
			}
		}

		public bool Equals(StatisticsInformation other)
		{
			// Comparison is by string value, so revisions "2" and "02" differ. The other object
			// must not be null.
			return this.savedBy == other.savedBy && this.revNum == other.revNum && this.editTime == other.editTime && this.LastPrint == other.LastPrint && this.CreateDate == other.CreateDate && this.lastSave == other.lastSave && this.numPages == other.numPages;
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

		private string savedBy;

		private string revNum;

		private string editTime;

		private string lastPrint;

		private string createDate;

		private string lastSave;

		private string numPages;
	}
}
