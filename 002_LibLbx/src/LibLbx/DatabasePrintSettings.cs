/*
 * Holds the options for printing once per row of a DataTable: the mode, the current, start and end
 * row indexes, the step between rows, per-row copy counts, and how dates, times and numbers are
 * shown. Each richer constructor chains to a simpler one, ending at the parameterless one, so
 * every field gets its default first and is then overwritten. The per-row copy array is sized to
 * the table's row count when it is first created and keeps that length afterwards, even if
 * SetTable later supplies a table of another size.
 */
using System;
using System.Data;

namespace LibLbx
{
	public class DatabasePrintSettings : IDisposable
	{
		/// <summary>
		/// Stores the caller's date and time format strings and sets both numeric formats to -1.
		/// The int-format constructor below does the opposite: it keeps the numbers and leaves the
		/// strings empty from the default constructor.
		/// </summary>
		public DatabasePrintSettings(DatabasePrintMode mode, int current, int start, int end, int interval, DataTable table, int[] copiesPerRecord, string dateFormatString, string timeFormatString, bool useThousandsSeparatorsInNumbers) : this(mode, current, start, end, interval, table, copiesPerRecord)
		{
			this.dateFormat = -1;
			this.timeFormat = -1;
			this.dateFormatString = dateFormatString;
			this.timeFormatString = timeFormatString;
			this.useThousandsSeparatorsInNumbers = useThousandsSeparatorsInNumbers;
		}

		public DatabasePrintSettings(DatabasePrintMode mode, int current, int start, int end, int interval, DataTable table, int[] copiesPerRecord, int dateFormat, int timeFormat, bool useThousandsSeparatorsInNumbers) : this(mode, current, start, end, interval, table, copiesPerRecord)
		{
			this.dateFormat = dateFormat;
			this.timeFormat = timeFormat;
			this.useThousandsSeparatorsInNumbers = useThousandsSeparatorsInNumbers;
		}

		public DatabasePrintSettings(DatabasePrintMode mode, int current, int start, int end, int interval, DataTable table, int[] copiesPerRecord) : this()
		{
			this.mode = mode;
			this.current = current;
			this.start = start;
			this.end = end;
			this.interval = interval;
			this.table = table;
			// With no copy array, the field stays null from the default constructor. Otherwise a
			// table must be given, because its row count sets the length. For example, 5 rows with
			// {2, 3} gives {2, 3, 0, 0, 0}, and 2 rows with {1, 2, 3} gives {1, 2}, dropping the
			// extra count.
			if (copiesPerRecord != null)
			{
				this._copiesPerRecord = new int[table.Rows.Count];
				int i = 0;
				while (i < this._copiesPerRecord.Length && i < copiesPerRecord.Length)
				{
					this._copiesPerRecord[i] = copiesPerRecord[i];
					i++;
				}
			}
		}

		public DatabasePrintSettings(DatabasePrintMode mode, int current, int start, int end, int interval, DataTable table) : this()
		{
			this.mode = mode;
			this.current = current;
			this.start = start;
			this.end = end;
			this.interval = interval;
			this.table = table;
		}

		public DatabasePrintSettings()
		{
			this.mode = DatabasePrintMode.Select;
			this.current = 0;
			this.start = 0;
			this.end = 0;
			this.interval = 1;
			this.table = null;
			this._copiesPerRecord = null;
			this.dateFormat = 0;
			this.timeFormat = 0;
			this.dateFormatString = string.Empty;
			this.timeFormatString = string.Empty;
			this.useThousandsSeparatorsInNumbers = true;
		}

		private void Finalize()
		{
		}

		public DatabasePrintMode Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
			}
		}

		public int CurrentIndex
		{
			get
			{
				return this.current;
			}
			set
			{
				this.current = value;
			}
		}

		public int StartIndex
		{
			get
			{
				return this.start;
			}
			set
			{
				this.start = value;
			}
		}

		public int EndIndex
		{
			get
			{
				return this.end;
			}
			set
			{
				this.end = value;
			}
		}

		public int Interval
		{
			get
			{
				return this.interval;
			}
			set
			{
				this.interval = value;
			}
		}

		/// <summary>
		/// Replaces only the table reference. An existing copy array keeps its earlier length, so
		/// after switching from a 3-row table to a 5-row table, the last two rows have no slot.
		/// </summary>
		public void SetTable(DataTable table)
		{
			this.table = table;
		}

		public DataTable GetTable()
		{
			return this.table;
		}

		/// <summary>
		/// The setter copies element by element into the existing array and never replaces it. Its
		/// length stays fixed at the row count given at construction; settings made without copies
		/// get an array sized by the table's row count (or by the value without a table) first.
		/// </summary>
		public int[] CopiesPerRecord
		{
			get
			{
				// Returns the internal array itself, so writing to its elements changes these
				// settings directly.
				return this._copiesPerRecord;
			}
			set
			{
				if (this._copiesPerRecord == null)
				{
					this._copiesPerRecord = new int[this.table != null ? this.table.Rows.Count : value.Length];
				}
				int i = 0;
				// Only the overlapping prefix is overwritten, so an existing {1, 1, 1} given {4}
				// becomes {4, 1, 1}, not {4, 0, 0}.
				while (i < this._copiesPerRecord.Length && i < value.Length)
				{
					this._copiesPerRecord[i] = value[i];
					i++;
				}
			}
		}

		public int DateFormat
		{
			get
			{
				return this.dateFormat;
			}
			set
			{
				this.dateFormat = value;
			}
		}

		public int TimeFormat
		{
			get
			{
				return this.timeFormat;
			}
			set
			{
				this.timeFormat = value;
			}
		}

		public string DateFormatString
		{
			get
			{
				return this.dateFormatString;
			}
			set
			{
				this.dateFormatString = value;
			}
		}

		public string TimeFormatString
		{
			get
			{
				return this.timeFormatString;
			}
			set
			{
				this.timeFormatString = value;
			}
		}

		public bool UseThousandsSeparatorsInNumbers
		{
			get
			{
				return this.useThousandsSeparatorsInNumbers;
			}
			set
			{
				this.useThousandsSeparatorsInNumbers = value;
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

		private DatabasePrintMode mode;

		private int current;

		private int start;

		private int end;

		private int interval;

		private int dateFormat;

		private int timeFormat;

		private string dateFormatString;

		private string timeFormatString;

		private bool useThousandsSeparatorsInNumbers;

		private DataTable table;

		private int[] _copiesPerRecord;
	}
}
