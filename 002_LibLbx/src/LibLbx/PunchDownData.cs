/*
 * Holds a block type, which defaults to 4, a SequenceType, which defaults to NONE, and a start
 * value, which defaults to 1. The class offers a copy constructor and field-by-field equality.
 * Native writes the three values into a lbxcore._PunchDownData through a pointer. Dispose has
 * nothing to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class PunchDownData : IDisposable
    {
		private int _BlockType;
		private SequenceType _Sequence;
		private int _StartValue;

        public PunchDownData(PunchDownData other)
        {
            _BlockType = other._BlockType;
            _Sequence = other._Sequence;
            _StartValue = other._StartValue;
        }

        public PunchDownData()
        {
            _BlockType = 4;
            _Sequence = SequenceType.NONE;
            _StartValue = 1;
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

        public int BlockType
        {
            get { return _BlockType; }
            set { _BlockType = value; }
        }

        public SequenceType Sequence
        {
            get { return _Sequence; }
            set { _Sequence = value; }
        }

        public int StartValue
        {
            get { return _StartValue; }
            set { _StartValue= value; }
        }

        /// <summary>
        /// other must not be null, because its fields are read directly.
        /// </summary>
        public bool Equals(PunchDownData other)
        {
            return (_BlockType == other._BlockType) && (_Sequence == other._Sequence) && (_StartValue == other._StartValue);
        }

        /// <summary>
        /// Writes three 4-byte ints: block type at offset 0, the sequence enum at offset 4 and the
        /// start value at offset 8. This fills 12 bytes whose order must match the native struct. p
        /// is returned unchanged.
        /// </summary>
        internal unsafe lbxcore._PunchDownData* Native(lbxcore._PunchDownData* p)
        {
            *(int*)p = this._BlockType;
            *(int*)((byte*)p + 4) = (int)this._Sequence;
            *(int*)((byte*)p + 8) = this._StartValue;
            return p;
        }
    }
}
