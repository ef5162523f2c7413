/*
 * Holds a single AutoSize flag, which defaults to true. The class offers copying and equality by
 * that flag. Native writes the flag into a lbxcore._PVCTubeData through a pointer. Dispose has
 * nothing to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class PvcTubeData : IDisposable
    {
		private bool _AutoSize;

        public PvcTubeData(PvcTubeData other)
        {
            _AutoSize = other._AutoSize;
        }

        public PvcTubeData()
        {
            _AutoSize = true;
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

        public bool Equals(PvcTubeData other)
		{
			return this._AutoSize == other._AutoSize;
		}

        /// <summary>
        /// Writes the flag as one byte at offset 0 of the buffer p points to and returns p
        /// unchanged.
        /// </summary>
        internal unsafe lbxcore._PVCTubeData* Native(lbxcore._PVCTubeData* p)
        {
            *(bool*)p = this._AutoSize;
            return p;
        }

    }
}
