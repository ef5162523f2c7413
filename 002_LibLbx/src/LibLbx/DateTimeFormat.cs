using System;

namespace LibLbx
{
	public partial class DateTimeFormat : IDisposable
	{
		/// <summary>
		/// Both the finalizer and Dispose release the native object through DestroyMyObject, so it
		/// must be safe to call twice.
		/// </summary>
		private unsafe void Finalize()
		{
			this.DestroyMyObject();
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.DestroyMyObject();
				return;
			}
			this.DestroyMyObject();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The date in the engine's date format of that number.
		/// </summary>
		public string GetDateString(int format, int year, int month, int day)
		{
			return liblbx.DateTimeFormats.Format(true, format, new DateTime(year, month, day));
		}

		public string GetTimeString(int format, int hour, int minute)
		{
			return liblbx.DateTimeFormats.Format(false, format, DateTime.Today.AddHours(hour).AddMinutes(minute));
		}

		/// <summary>
		/// Lets go of the engine's document and date object; safe to call twice.
		/// </summary>
		private void DestroyMyObject()
		{
			this.lbx = null;
			this.dateTime = null;
		}

		private lbxcore.ILbx lbx;

		private lbxcore.IDateTimeObj dateTime;
	}
}
