/*
 * Holds a UomType, an AwgType, a diameter, and Repeat and AutoSize flags. The defaults are Dia,
 * AWG8, 170, true and false. The copy constructor and Equals handle all five fields by value.
 * Native packs them into a lbxcore._WrapData through a pointer. Dispose has nothing to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class WrapData : IDisposable
    {
		private UomType _UnitOfMeasure;
		private AwgType _AWG;
		private int _Diameter;
		private bool _Repeat;
		private bool _AutoSize;

        public WrapData(WrapData other)
        {
            _UnitOfMeasure = other._UnitOfMeasure;
            _AWG = other._AWG;
            _Diameter = other._Diameter;
            _Repeat = other._Repeat;
            _AutoSize = other._AutoSize;
        }

        public WrapData()
        {
            _UnitOfMeasure = UomType.Dia;
            _AWG = AwgType.AWG8;
            _Diameter = 170;
            _Repeat = true;
            _AutoSize = false;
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

        public UomType UnitOfMeasure
        {
            get { return _UnitOfMeasure; }
            set { _UnitOfMeasure = value; }
        }

        /// <summary>
        /// The property is named Awg while its backing field is _AWG.
        /// </summary>
        public AwgType Awg
        {
            get { return _AWG; }
            set { _AWG = value; }
        }

        public int Diameter
        {
            get { return _Diameter; }
            set { _Diameter = value; }
        }

        public bool Repeat
        {
            get { return _Repeat; }
            set { _Repeat = value; }
        }

        public bool AutoSize
        {
            get { return _AutoSize; }
            set { _AutoSize = value; }
        }

        /// <summary>
        /// other must not be null, because its fields are read directly.
        /// </summary>
        public bool Equals(WrapData other)
		{
			return ((this._UnitOfMeasure == other._UnitOfMeasure) && (this._AWG == other._AWG) && (this._Diameter == other._Diameter) && (this._Repeat == other._Repeat) && (this._AutoSize == other._AutoSize));
		}

        /// <summary>
        /// Writes the unit of measure, the AWG enum and the diameter as 4-byte ints at offsets 0, 4
        /// and 8, then Repeat and AutoSize as single bytes at offsets 12 and 13. That is 14 bytes
        /// in all, and the native struct must match this packing. p is returned unchanged.
        /// </summary>
        internal unsafe lbxcore._WrapData* Native(lbxcore._WrapData* p)
        {
            *(int*)p = (int)this._UnitOfMeasure;
            *(int*)((byte*)p + 4) = (int)this._AWG;
            *(int*)((byte*)p + 8) = this._Diameter;
            *(bool*)((byte*)p + 12) = this._Repeat;
            *(bool*)((byte*)p + 13) = this._AutoSize;
            return p;
        }
    }
}
