/*
 * Holds the settings for a PatchPanelUIType: block length and count, an array of multipliers, a
 * separator, and reverse and vertical flags. The array is the only reference-type field. For that
 * reason the copy constructor clones it and Equals compares it by content, while every other field
 * is copied and compared by value. Dispose has nothing to release.
 */
using System;
using System.Linq;

namespace LibLbx
{
    public class PatchPanelData : IDisposable
    {
		private PatchPanelUIType _UIType;
		private int _BlockLength;
		private int _BlockCount;
		private int[] _Multipliers;
		private SeparatorType _Separator;
		private bool _Reverse;
		private bool _IsVertical;

        /// <summary>
        /// other must not be null. A null multiplier array in other stays null in the copy.
        /// </summary>
        public PatchPanelData(PatchPanelData other)
        {
            _UIType = other._UIType;
            _BlockLength = other._BlockLength;
            _BlockCount = other._BlockCount;
            // The multiplier array is copied, so changing an element in one object does not
            // change it in the other.
            _Multipliers = (int[])other._Multipliers?.Clone();
            _Separator = other._Separator;
            _Reverse = other._Reverse;
            _IsVertical = other._IsVertical;
        }

        public PatchPanelData()
        {
            _UIType = PatchPanelUIType.PatchPanel;
            _BlockLength = 425;
            _BlockCount = 4;

            // The default array always has 50 entries, each set to 10, whatever the block count (4
            // by default). Nothing in this class ties the array length to _BlockCount.
            _Multipliers = new int[50];
            for (int i = 0; i < 50; i++)
            {
                _Multipliers[i] = 10;
            }
            _Separator = SeparatorType.Tic;
            _Reverse = false;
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

        public PatchPanelUIType UIType
        {
            get { return _UIType; }
            set { _UIType = value; }
        }

        public int BlockLength
        {
            get { return _BlockLength; }
            set { _BlockLength = value; }
        }

        public int BlockCount
        {
            get { return _BlockCount; }
            set { _BlockCount = value; }
        }

        /// <summary>
        /// The getter hands out the stored array itself and the setter keeps the caller's array.
        /// Element changes made through either reference are therefore seen by this object, and
        /// null is accepted.
        /// </summary>
        public int[] Multipliers
        {
            get => _Multipliers;
            set => _Multipliers = value;
        }

        public SeparatorType Separator
        {
            get { return _Separator; }
            set { _Separator = value; }
        }

        public bool Reverse
        {
            get { return _Reverse; }
            set { _Reverse = value; }
        }

        public bool IsVertical
        {
            get { return _IsVertical; }
            set { _IsVertical = value; }
        }

        /// <summary>
        /// Multipliers are compared element by element, so two separate arrays with identical
        /// contents are equal.
        /// </summary>
        public bool Equals(PatchPanelData other)
		{
			// Two null multiplier arrays count as equal, and exactly one null array counts as
			// unequal. other itself must not be null.
			return ((_UIType == other._UIType) && (_BlockLength == other._BlockLength) && (_BlockCount == other._BlockCount) && (_Multipliers == other._Multipliers || (_Multipliers != null && other._Multipliers != null && _Multipliers.SequenceEqual(other._Multipliers))) && (_Separator == other._Separator) && (_Reverse == other._Reverse) && (_IsVertical == other._IsVertical));
		}
    }
}
