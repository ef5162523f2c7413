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

		protected virtual void Dispose(bool A_0)
		{
			if (A_0)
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

		private unsafe lbxcore.ILbx* lbx;

		private unsafe lbxcore.IDateTimeObj* p;
	}
}
