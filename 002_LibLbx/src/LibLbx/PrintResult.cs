/*
 * Carries the outcome of one print job: an error code, a message and a job id, all settable by the
 * code that runs the job.
 */
using System;

namespace LibLbx
{
	public class PrintResult : IDisposable
	{
		public PrintResult()
		{
			// The code starts as UnknownError, so a result reads as successful only after NoError
			// is set explicitly.
			this.code = PrintResult.ErrorCode.UnknownError;
			this.message = "";
		}

		private void Finalize()
		{
		}

		public PrintResult.ErrorCode Code
		{
			get
			{
				return this.code;
			}
			set
			{
				this.code = value;
			}
		}

		public string Message
		{
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
			}
		}

		public int JobId
		{
			get
			{
				return this.jobId;
			}
			set
			{
				this.jobId = value;
			}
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

		private PrintResult.ErrorCode code;

		private string message;

		private int jobId;

		public enum ErrorCode
		{
			NoError,
			UnknownError,
			NoPaper,
			Canceled
		}
	}
}
