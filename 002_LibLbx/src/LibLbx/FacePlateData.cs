/*
 * Holds a block count, which defaults to 1, and a vertical flag, which defaults to false. Both are
 * copied by the copy constructor and compared by Equals. Native writes them into a
 * lbxcore._FacePlateData through a pointer. Dispose has nothing to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class FacePlateData : IDisposable
    {
		private int _BlockCount;
		private bool _IsVertical;

        public FacePlateData(FacePlateData other)
        {
            _BlockCount = other._BlockCount;
            _IsVertical = other._IsVertical;
        }

        public FacePlateData()
        {
            _BlockCount = 1;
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

        public int BlockCount
        {
            get { return _BlockCount; }
            set { _BlockCount = value; }
        }

        public bool IsVertical
        {
            get { return _IsVertical; }
            set { _IsVertical = value; }
        }

        /// <summary>
        /// other must not be null, because its fields are read directly.
        /// </summary>
        public bool Equals(FacePlateData other)
		{
			return ((this._BlockCount == other._BlockCount) && (this._IsVertical == other._IsVertical));
		}

        /// <summary>
        /// Writes _BlockCount as an int at offset 0 and _IsVertical as one byte at offset 4, five
        /// bytes in all, so these offsets must match the native struct's layout. p is returned
        /// unchanged.
        /// </summary>
        internal unsafe lbxcore._FacePlateData* Native(lbxcore._FacePlateData* p)
        {
            *(int*)p = this._BlockCount;
            *(bool*)((byte*)p + 4) = this._IsVertical;
            return p;
        }
    }
}
