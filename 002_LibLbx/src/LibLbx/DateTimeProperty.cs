/*
 * Holds one date or time field's settings: a fixed year, month, day, hour and minute, or a flag
 * for the current time at printing. It also holds a display format number, and an added period
 * with its unit, a direction flag and a source type that can name a merge field. The object only
 * stores values; nothing here checks that the date is valid or combines the parts. Equals compares
 * all fourteen fields.
 */
using System;

namespace LibLbx
{
	public class DateTimeProperty : IDisposable
	{
		public DateTimeProperty()
		{
			// The defaults form 1 January 2022 at 00:00 in Date mode, with an addition period of 0
			// minutes.
			this.year = 2022;
			this.month = 1;
			this.day = 1;
			this.hour = 0;
			this.minute = 0;
			this.isCurrentDateTimeWhenPrinting = false;
			this.mode = DateTimeMode.Date;
			this.isAddition = true;
			this.additionUnit = DateTimeUnit.Minute;
			this.additionPeriod = 0;
			this.format = 0;
			this.additionPeriodSourceType = DateTimeAdditionPeriodSourceType.Normal;
			// The merge field name starts empty rather than null, so two fresh objects compare
			// equal strings in Equals.
			this.additionMergeFieldName = "";
			this.isHalfWidthDigits = false;
		}

		private void Finalize()
		{
		}

		public int Year
		{
			get
			{
				return this.year;
			}
			set
			{
				this.year = value;
			}
		}

		public int Month
		{
			get
			{
				return this.month;
			}
			set
			{
				this.month = value;
			}
		}

		public int Day
		{
			get
			{
				return this.day;
			}
			set
			{
				this.day = value;
			}
		}

		public int Hour
		{
			get
			{
				return this.hour;
			}
			set
			{
				this.hour = value;
			}
		}

		public int Minute
		{
			get
			{
				return this.minute;
			}
			set
			{
				this.minute = value;
			}
		}

		public bool IsCurrentDateTimeWhenPrinting
		{
			get
			{
				return this.isCurrentDateTimeWhenPrinting;
			}
			set
			{
				this.isCurrentDateTimeWhenPrinting = value;
			}
		}

		public DateTimeMode Mode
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

		public bool IsAddition
		{
			get
			{
				return this.isAddition;
			}
			set
			{
				this.isAddition = value;
			}
		}

		public DateTimeUnit AdditionUnit
		{
			get
			{
				return this.additionUnit;
			}
			set
			{
				this.additionUnit = value;
			}
		}

		public int AdditionPeriod
		{
			get
			{
				return this.additionPeriod;
			}
			set
			{
				this.additionPeriod = value;
			}
		}

		public int Format
		{
			get
			{
				return this.format;
			}
			set
			{
				this.format = value;
			}
		}

		public DateTimeAdditionPeriodSourceType AdditionPeriodSourceType
		{
			get
			{
				return this.additionPeriodSourceType;
			}
			set
			{
				this.additionPeriodSourceType = value;
			}
		}

		public string AdditionMergeFieldName
		{
			get
			{
				return this.additionMergeFieldName;
			}
			set
			{
				this.additionMergeFieldName = value;
			}
		}

		public bool IsHalfWidthDigits
		{
			get
			{
				return this.isHalfWidthDigits;
			}
			set
			{
				this.isHalfWidthDigits = value;
			}
		}

		/// <summary>
		/// This is an overload, not an override of object.Equals, so collections and the ==
		/// operator still use reference equality, and GetHashCode is unchanged. The string field
		/// compares by ordinal value through ==. The other object must not be null, because its
		/// fields are read directly.
		/// </summary>
		public bool Equals(DateTimeProperty other)
		{
			return this.year == other.year && this.month == other.month && this.day == other.day && this.hour == other.hour && this.minute == other.minute && this.isCurrentDateTimeWhenPrinting == other.isCurrentDateTimeWhenPrinting && this.mode == other.mode && this.isAddition == other.isAddition && this.additionUnit == other.additionUnit && this.additionPeriod == other.additionPeriod && this.format == other.format && this.additionPeriodSourceType == other.additionPeriodSourceType && this.additionMergeFieldName == other.additionMergeFieldName && this.isHalfWidthDigits == other.isHalfWidthDigits;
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
			// Dispose(true) runs first. SuppressFinalize then takes the object out of
			// finalization, and KeepAlive keeps it reachable until those calls end.
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		private int year;

		private int month;

		private int day;

		private int hour;

		private int minute;

		private bool isCurrentDateTimeWhenPrinting;

		private DateTimeMode mode;

		private bool isAddition;

		private DateTimeUnit additionUnit;

		private int additionPeriod;

		private int format;

		private DateTimeAdditionPeriodSourceType additionPeriodSourceType;

		private string additionMergeFieldName;

		private bool isHalfWidthDigits;
	}
}
