/*
 * Holds a document's summary fields as plain strings: application name, title, subtitle, author,
 * keyword, comment, template and transfer script. Each property only reads or writes its field,
 * and Equals compares all eight by string value.
 */
using System;

namespace LibLbx
{
	public class SummaryInformation : IDisposable
	{
		public SummaryInformation()
		{
			// Fields start empty rather than null, so two fresh objects compare equal and callers
			// can read any field without a null check.
			this.appName = "";
			this.title = "";
			this.subTitle = "";
			this.author = "";
			this.keyword = "";
			this.comment = "";
			this.template = "";
			this.transferScript = "";
		}

		private void Finalize()
		{
		}

		public string AppName
		{
			get
			{
				return this.appName;
			}
			set
			{
				this.appName = value;
			}
		}

		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public string SubTitle
		{
			get
			{
				return this.subTitle;
			}
			set
			{
				this.subTitle = value;
			}
		}

		public string Author
		{
			get
			{
				return this.author;
			}
			set
			{
				this.author = value;
			}
		}

		public string Keyword
		{
			get
			{
				return this.keyword;
			}
			set
			{
				this.keyword = value;
			}
		}

		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}

		public string Template
		{
			get
			{
				return this.template;
			}
			set
			{
				this.template = value;
			}
		}

		public string TransferScript
		{
			get
			{
				return this.transferScript;
			}
			set
			{
				this.transferScript = value;
			}
		}

		public bool Equals(SummaryInformation other)
		{
			// This is an overload rather than an override of object.Equals, so hashing collections
			// keep reference equality. The other object must not be null.
			return this.appName == other.appName && this.title == other.title && this.subTitle == other.subTitle && this.author == other.author && this.keyword == other.keyword && this.comment == other.comment && this.template == other.template && this.transferScript == other.transferScript;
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
			// Dispose(true) runs first, then SuppressFinalize and KeepAlive, in that order.
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		private string appName;

		private string title;

		private string subTitle;

		private string author;

		private string keyword;

		private string comment;

		private string template;

		private string transferScript;
	}
}
