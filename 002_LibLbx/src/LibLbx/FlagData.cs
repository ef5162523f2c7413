/*
 * Holds a diameter, which defaults to 170, a flag length, which defaults to 864, and a FlagLayout,
 * which defaults to Layout1. The class offers a copy constructor and field-by-field equality.
 * Native copies the three values into a lbxcore._FlagData through a pointer. Dispose has nothing
 * to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class FlagData : IDisposable
    {
		private int _Diameter;
		private int _FlagLength;
		private FlagLayout _Layout;

        /// <summary>
        /// other must not be null. Each field is a value type, so the copy shares nothing with the
        /// source.
        /// </summary>
        public FlagData(FlagData other)
        {
            _Diameter = other._Diameter;
            _FlagLength = other._FlagLength;
            _Layout = other._Layout;
        }

        public FlagData()
        {
            _Diameter = 170;
            _FlagLength = 864;
            _Layout = FlagLayout.Layout1;
        }

        private void ReleaseUnmanagedResources()
        {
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
        }

        public int Diameter
        {
            get { return _Diameter; }
            set { _Diameter = value; }
        }

        public int FlagLength
        {
            get { return _FlagLength; }
            set { _FlagLength = value; }
        }

        public FlagLayout Layout
        {
            get { return _Layout; }
            set { _Layout = value; }
        }

        /// <summary>
        /// other must not be null, because its fields are read directly.
        /// </summary>
        public bool Equals(FlagData other)
		{
			return ((this._Diameter == other._Diameter) && (this._FlagLength == other._FlagLength) && (this._Layout == other._Layout));
		}

        /// <summary>
        /// Writes three 4-byte ints at offsets 0, 4 and 8 (diameter, flag length and layout), which
        /// fills 12 bytes that must line up with the native struct. p is returned unchanged.
        /// </summary>
        internal unsafe lbxcore._FlagData* Native(lbxcore._FlagData* p)
        {
            *(int*)p = this._Diameter;
            *(int*)((byte*)p + 4) = this._FlagLength;
            *(int*)((byte*)p + 8) = (int)this._Layout;
            return p;
        }
    }
}
