/*
 * Holds two flags: AutoSize, which defaults to true, and IsVertical, which defaults to false. Both
 * are copied by the copy constructor and compared by Equals. Native writes them into a
 * lbxcore._GeneralData through a pointer. Dispose has nothing to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class GeneralData : IDisposable
    {
		private bool _AutoSize;
		private bool _IsVertical;

        public GeneralData(GeneralData other)
        {
            _AutoSize = other._AutoSize;
            _IsVertical = other._IsVertical;
        }

        public GeneralData()
        {
            _AutoSize = true;
            _IsVertical = false;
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

        public bool AutoSize
        {
            get { return _AutoSize; }
            set { _AutoSize = value; }
        }

        public bool IsVertical
        {
            get { return _IsVertical; }
            set { _IsVertical = value; }
        }

        /// <summary>
        /// other must not be null, because its fields are read directly.
        /// </summary>
        public bool Equals(GeneralData other)
		{
			return ((this._AutoSize == other._AutoSize) && (this._IsVertical == other._IsVertical));
		}

        /// <summary>
        /// Writes each flag as one byte, AutoSize at offset 0 and IsVertical at offset 1, so the
        /// native struct must hold them in adjacent bytes. p is returned unchanged.
        /// </summary>
        internal unsafe lbxcore._GeneralData* Native(lbxcore._GeneralData* p)
        {
            *(bool*)p = this._AutoSize;
            *(bool*)((byte*)p + 1) = this._IsVertical;
            return p;
        }
    }
}
