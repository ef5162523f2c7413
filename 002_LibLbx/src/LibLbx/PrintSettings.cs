/*
 * Holds the settings for one print job: printer and model, job name, paper id and free length,
 * density, halftone, copies, resolution, cut options, orientation, feed, print-order flags,
 * two-colour mode and an output file path. A new object gets defaults. The copy constructor
 * duplicates another object and gives the copy its own cut options, so the two can change
 * independently. Equals compares every field, including the cut options through their own Equals.
 */
using System;

namespace LibLbx
{
	public class PrintSettings : IDisposable
	{
		public PrintSettings(PrintSettings settings)
		{
			// Strings are immutable and the other fields are values, so copying them directly
			// shares nothing. The cut options are the one reference field, and they are rebuilt
			// below.
			this.printerName = settings.printerName;
			this.modelName = settings.modelName;
			this.jobName = settings.jobName;
			this.paperId = settings.paperId;
			this.freeLength = settings.freeLength;
			this.density = settings.density;
			this.halftone = settings.halftone;
			this.copies = settings.copies;
			this.xResolution = settings.xResolution;
			this.yResolution = settings.yResolution;
			// Without this new object, editing the copy's cut options would also change the
			// source's, because the property has no setter and callers work on the returned object
			// in place.
			this.cutOption = new CutOption(settings.cutOption);
			this.isPrintQualityPriority = settings.isPrintQualityPriority;
			this.isPortrait = settings.isPortrait;
			this.feed = settings.feed;
			this.isBottomToTop = settings.isBottomToTop;
			this.isCollatePrint = settings.isCollatePrint;
			this.isReversePrint = settings.isReversePrint;
			this.twoColorMode = settings.twoColorMode;
			this.outputFilePath = settings.outputFilePath;
		}

		public PrintSettings()
		{
			// Strings start empty rather than null, so two fresh objects pass Equals and the names
			// can be read without null checks.
			this.printerName = "";
			this.modelName = "";
			this.jobName = "";
			this.paperId = 0;
			this.freeLength = 0U;
			this.density = false;
			this.halftone = Halftone.ErrorDiffusion;
			this.copies = 1U;
			// Both directions default to 360, so the default resolution is square.
			this.xResolution = 360U;
			this.yResolution = 360U;
			this.cutOption = new CutOption();
			this.isPrintQualityPriority = false;
			this.isPortrait = false;
			this.feed = 57U;
			this.isBottomToTop = false;
			this.isCollatePrint = false;
			this.isReversePrint = false;
			this.twoColorMode = 0;
			this.outputFilePath = "";
		}

		private void Finalize()
		{
		}

		public string PrinterName
		{
			get
			{
				return this.printerName;
			}
			set
			{
				this.printerName = value;
			}
		}

		public string ModelName
		{
			get
			{
				return this.modelName;
			}
			set
			{
				this.modelName = value;
			}
		}

		public string JobName
		{
			get
			{
				return this.jobName;
			}
			set
			{
				this.jobName = value;
			}
		}

		public short PaperId
		{
			get
			{
				return this.paperId;
			}
			set
			{
				this.paperId = value;
			}
		}

		public uint FreeLength
		{
			get
			{
				return this.freeLength;
			}
			set
			{
				this.freeLength = value;
			}
		}

		public bool Density
		{
			get
			{
				return this.density;
			}
			set
			{
				this.density = value;
			}
		}

		public Halftone Halftone
		{
			get
			{
				return this.halftone;
			}
			set
			{
				this.halftone = value;
			}
		}

		public uint Copies
		{
			get
			{
				return this.copies;
			}
			set
			{
				this.copies = value;
			}
		}

		public uint XResolution
		{
			get
			{
				return this.xResolution;
			}
			set
			{
				this.xResolution = value;
			}
		}

		public uint YResolution
		{
			get
			{
				return this.yResolution;
			}
			set
			{
				this.yResolution = value;
			}
		}

		/// <summary>
		/// This property has no setter, so callers cannot swap the object; they can only use the
		/// one it returns.
		/// </summary>
		public CutOption CutOption
		{
			get
			{
				return this.cutOption;
			}
		}

		public bool IsPrintQualityPriority
		{
			get
			{
				return this.isPrintQualityPriority;
			}
			set
			{
				this.isPrintQualityPriority = value;
			}
		}

		public bool IsPortrait
		{
			get
			{
				return this.isPortrait;
			}
			set
			{
				this.isPortrait = value;
			}
		}

		public uint Feed
		{
			get
			{
				return this.feed;
			}
			set
			{
				this.feed = value;
			}
		}

		public bool IsBottomToTop
		{
			get
			{
				return this.isBottomToTop;
			}
			set
			{
				this.isBottomToTop = value;
			}
		}

		public bool IsCollatePrint
		{
			get
			{
				return this.isCollatePrint;
			}
			set
			{
				this.isCollatePrint = value;
			}
		}

		public bool IsReversePrint
		{
			get
			{
				return this.isReversePrint;
			}
			set
			{
				this.isReversePrint = value;
			}
		}

		public byte TwoColorMode
		{
			get
			{
				return this.twoColorMode;
			}
			set
			{
				this.twoColorMode = value;
			}
		}

		public string OutputFilePath
		{
			get
			{
				return this.outputFilePath;
			}
			set
			{
				this.outputFilePath = value;
			}
		}

		/// <summary>
		/// This is an overload rather than an override, so collections and == keep reference
		/// equality. The other object must not be null. cutOption is never null here, because every
		/// constructor sets it and it has no setter.
		/// </summary>
		public bool Equals(PrintSettings other)
		{
			return this.printerName == other.printerName && this.modelName == other.modelName && this.jobName == other.jobName && this.paperId == other.paperId && this.freeLength == other.freeLength && this.density == other.density && this.halftone == other.halftone && this.copies == other.copies && this.xResolution == other.xResolution && this.yResolution == other.yResolution && this.cutOption.Equals(other.cutOption) && this.isPrintQualityPriority == other.isPrintQualityPriority && this.isPortrait == other.isPortrait && this.feed == other.feed && this.isBottomToTop == other.isBottomToTop && this.isCollatePrint == other.isCollatePrint && this.isReversePrint == other.isReversePrint && this.twoColorMode == other.twoColorMode && this.outputFilePath == other.outputFilePath;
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

		private string printerName;

		private string modelName;

		private string jobName;

		private short paperId;

		private uint freeLength;

		private bool density;

		private Halftone halftone;

		private uint copies;

		private uint xResolution;

		private uint yResolution;

		private CutOption cutOption;

		private bool isPrintQualityPriority;

		private bool isPortrait;

		private uint feed;

		private bool isBottomToTop;

		private bool isCollatePrint;

		private bool isReversePrint;

		private byte twoColorMode;

		private string outputFilePath;
	}
}
