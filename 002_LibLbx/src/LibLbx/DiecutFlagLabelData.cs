/*
 * Holds one DiecutFlagLayout value, which defaults to Layout1. The class offers a copy
 * constructor, equality by that value, and a Native method that writes the value into a native
 * struct through a pointer. Dispose has nothing to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class DiecutFlagLabelData : IDisposable
    {
		private DiecutFlagLayout _Layout;

        public DiecutFlagLabelData(DiecutFlagLabelData other)
        {
            _Layout = other._Layout;
        }

        public DiecutFlagLabelData()
        {
            _Layout = DiecutFlagLayout.Layout1;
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

        public DiecutFlagLayout Layout
        {
            get { return _Layout; }
            set { _Layout = value; }
        }

        public bool Equals(DiecutFlagLabelData other)
		{
			return this._Layout == other._Layout;
		}

        /// <summary>
        /// Writes the layout as a 4-byte int at offset 0 of the buffer p points to and returns p
        /// unchanged. p must point to at least 4 writable bytes.
        /// </summary>
        internal unsafe lbxcore._DiecutFlagLabelData* Native(lbxcore._DiecutFlagLabelData* p)
        {
            *(int*)p = (int)this._Layout;
            return p;
        }
    }
}
