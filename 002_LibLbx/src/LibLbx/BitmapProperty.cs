/*
 * Stores the settings of one bitmap image as plain fields behind get/set properties, with no range
 * checks: a name, the image bytes in a MemoryStream, a trimming area and shape, transparency, an
 * effect with brightness, contrast and enhancement values, and monochrome conversion settings. The
 * constructor gives each field a default and Dispose disposes the held stream. Equals compares two
 * instances by their fields and passes the two streams to IsEqualImageData, which compares them
 * byte by byte except for one 4-byte span.
 */
using System;
using System.Linq;
using System.Drawing;
using System.IO;

namespace LibLbx
{
    public class BitmapProperty : IDisposable
    {
		private string _ImageName;
		/// <summary>
		/// Dispose disposes the stream stored here and then clears the field, so whoever sets it
		/// hands its disposal over to this object.
		/// </summary>
		private MemoryStream _ImageData;
		private bool _IsTrimed;
        private Rectangle _TrimmingRect;
		private BitmapObjTrimmingShape _TrimmingShape;
		private bool _IsTranceparentBitmap;
		private Color _TransparentColor;
		private BitmapObjEffect _Effect;
		private int _Brightness;
		private int _Contrast;
		private int _PhotoEnhanceIndex;
		private BitmapObjMonoBinarizationMethod _BinarizationMethod;
		private BitmapObjMonoDitherKind _DitherKind;
		private UInt16 _BinaryPoint;
		private int _Gamma;
		private bool _IsDarker;
		private int _RedCoefficient;
		private int _GreenCoefficient;
		private int _BlueCoefficient;

        public BitmapProperty()
        {
            _ImageName = "";
            _ImageData = null;
            _IsTrimed = false;
            // The default trimming area is 100 by 100 at the origin, and it is stored whether or
            // not trimming is switched on.
            _TrimmingRect = new Rectangle(0, 0, 100, 100);
            _TrimmingShape = BitmapObjTrimmingShape.Rectangle;
            _IsTranceparentBitmap = false;
            _TransparentColor = Color.White;
            _Effect = BitmapObjEffect.None;
            _Brightness = 0;
            _Contrast = 0;
            _PhotoEnhanceIndex = 0;
            _BinarizationMethod = BitmapObjMonoBinarizationMethod.ErrorDiffusion;
            _DitherKind = BitmapObjMonoDitherKind.Standard;
            _BinaryPoint = 0;
            _Gamma = 0;
            _IsDarker = false;
            // The three default coefficients 30, 59 and 11 add up to 100.
            _RedCoefficient = 30;
            _GreenCoefficient = 59;
            _BlueCoefficient = 11;
        }

        private void ReleaseUnmanagedResources()
        {

            // Setting the field to null after disposing makes a second Dispose call do nothing.
            if (_ImageData != null)
            {
                _ImageData?.Dispose();
                _ImageData = null;
            }

        }
        
        protected virtual void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
        }

        public void Dispose()
        {
            Dispose(true);
            // Take yourself off the Finalization queue
            // to prevent finalization code for this object
            // from execuing a second time.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        public string ImageName
        {
            get { return _ImageName; }
            set { _ImageName = value; }
        }

        /// <summary>
        /// The setter keeps the caller's stream reference without copying it, so both sides share
        /// one stream, and disposing this object also disposes it for the caller.
        /// </summary>
        public MemoryStream ImageData
        {
            get { return _ImageData; }
            set { _ImageData = value; }

        }

        public bool IsTrimed
        {
            get { return _IsTrimed; }
            set { _IsTrimed = value; }
        }

        public Rectangle TrimmingRect
        {
            get { return _TrimmingRect; }
            set { _TrimmingRect = value; }
        }

        public BitmapObjTrimmingShape TrimmingShape
        {
            get { return _TrimmingShape; }
            set { _TrimmingShape = value; }
        }

        public bool IsTranceparentBitmap
        {
            get { return _IsTranceparentBitmap; }
            set { _IsTranceparentBitmap = value; }
        }

        public Color TransparentColor
        {
            get { return _TransparentColor; }
            set { _TransparentColor = value; }
        }

        public BitmapObjEffect Effect
        {
            get { return _Effect; }
            set { _Effect = value; }
        }

        public int Brightness
        {
            get { return _Brightness; }
            set { _Brightness = value; }
        }

        public int Contrast
        {
            get { return _Contrast; }
            set { _Contrast = value; }
        }

        public int PhotoEnhanceIndex
        {
            get { return _PhotoEnhanceIndex; }
            set { _PhotoEnhanceIndex = value; }
        }

        public BitmapObjMonoBinarizationMethod BinarizationMethod
        {
            get { return _BinarizationMethod; }
            set { _BinarizationMethod = value; }
        }

        public BitmapObjMonoDitherKind DitherKind
        {
            get { return _DitherKind; }
            set { _DitherKind = value; }
        }

        public UInt16 BinaryPoint
        {
            get { return _BinaryPoint; }
            set { _BinaryPoint = value; }
        }

        public int Gamma
        {
            get { return _Gamma; }
            set { _Gamma = value; }
        }

        public bool IsDarker
        {
            get { return _IsDarker; }
            set { _IsDarker = value; }
        }

        public int RedCoefficient
        {
            get { return _RedCoefficient; }
            set { _RedCoefficient = value; }
        }

        public int GreenCoefficient
        {
            get { return _GreenCoefficient; }
            set { _GreenCoefficient = value; }
        }

        public int BlueCoefficient
        {
            get { return _BlueCoefficient; }
            set { _BlueCoefficient = value; }
        }



        /// <summary>
        /// other must not be null, because its fields are read directly. TransparentColor is
        /// compared through ToArgb, so Color.White and Color.FromArgb(255, 255, 255, 255) count as
        /// equal even though Color's own equality tells them apart.
        /// </summary>
        public bool Equals(BitmapProperty other)
		{
			return (_ImageName == other._ImageName) && (BitmapProperty.IsEqualImageData(_ImageData, other._ImageData)) && (_IsTrimed == other._IsTrimed) && (_TrimmingRect == other._TrimmingRect) && (_TrimmingShape == other._TrimmingShape) && (_IsTranceparentBitmap == other._IsTranceparentBitmap) && (_TransparentColor.ToArgb() == other._TransparentColor.ToArgb()) && (_Effect == other._Effect) && (_Brightness == other._Brightness) && (_Contrast == other._Contrast) && (_PhotoEnhanceIndex == other._PhotoEnhanceIndex) && (_BinarizationMethod == other._BinarizationMethod) && (_DitherKind == other._DitherKind) && (_BinaryPoint == other._BinaryPoint) && (_RedCoefficient == other._RedCoefficient) && (_GreenCoefficient == other._GreenCoefficient) && (_BlueCoefficient == other._BlueCoefficient);
		}

		/// <summary>
		/// Two null streams are equal, and a null stream against a non-null one is unequal.
		/// Otherwise the lengths must match, and then bytes 0 to 33 and bytes 38 onward are
		/// compared while bytes 34 to 37 are skipped. For example, two 40-byte streams that differ
		/// only at offset 35 are equal, but a difference at offset 38 makes them unequal. For
		/// equal-length streams under 34 bytes, reads past the end return -1 on both sides, so only
		/// the real bytes decide. The Position of both streams is left moved.
		/// </summary>
		internal static bool IsEqualImageData(MemoryStream dataA, MemoryStream dataB)
		{
			if (dataA == null)
			{
				if (dataB == null)
				{
					return true;
				}
			}
			else
			{
				if (dataB != null)
				{
					if (dataA.Length != dataB.Length)
					{
						return false;
					}
					// Both positions are reset because earlier reads or writes may have left them
					// anywhere.
					dataA.Position = 0;
					dataB.Position = 0;
					for (int i = 0; i < 34; i++)
					{
						if (dataA.ReadByte() != dataB.ReadByte())
						{
							return false;
						}
					}
					// Steps both streams over bytes 34 to 37. The next loop counts from 38 so that
					// its index matches the stream position.
					dataA.Position += 4;
					dataB.Position += 4;
					for (int i = 38; i < dataA.Length; i++)
					{
						if (dataA.ReadByte() != dataB.ReadByte())
						{
							return false;
						}
					}
					return true;
				}
			}
			return false;
		}
	}
}
