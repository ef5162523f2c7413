/*
 * Keeps a linear list of snapshots with a cursor for undo and redo. Push drops every entry after
 * the cursor, appends the new item and moves the cursor onto it. It then removes the oldest
 * entries while the count limit, or the optional total size limit, is exceeded. Undo and Redo only
 * move the cursor, and every cursor change raises HistoryChanged with the item now current.
 * HasDroppedOldest records whether any trimming happened since the last Init or Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.ViewModels
{
    public class UndoManager<T>
    {
        private List<T> _histories;
        private int _currentIndex;
        private readonly int _maxCount;
        /// <summary>
        /// Size trimming stops at 2 entries, so one oversized snapshot can keep the total above the
        /// limit.
        /// </summary>
        private const int MinKeepCount = 2;

        private readonly Func<T, long> _sizeOf;
        private readonly long _maxTotalSize;

        public int Count => _histories.Count;

        public event Action<T> HistoryChanged;
        private int Index
        {
            get => _currentIndex;
            set
            {
                _currentIndex = value;
                HistoryChanged?.Invoke(CurrentItem);
            }
        }

        public bool HasDroppedOldest { get; private set; }

        public UndoManager(int maxCount = 15, bool needPushDefault = true, Func<T, long> sizeOf = null, long maxTotalSize = long.MaxValue)
        {
            // The list also holds the current state, so maxCount undo steps need one more entry:
            // 15 allows 16 entries.
            _maxCount = maxCount + 1;
            _sizeOf = sizeOf;
            _maxTotalSize = maxTotalSize;

            if (needPushDefault)
            {
                // With a default push the cursor starts at 0 on default(T); otherwise the list is
                // empty and the cursor is -1.
                Init(default(T));
            }
            else
            {
                Clear();
            }
        }

        public void Init(T init)
        {
            _histories = new List<T>
            {
                init
            };

            Index = 0;
            HasDroppedOldest = false;
        }

        public void Clear()
        {
            _histories = new List<T>();
            Index = -1;
            HasDroppedOldest = false;
        }

        public void Push(T item)
        {
            // Example: 5 entries with the cursor at 2 after two undos removes entries 3 and 4
            // (5-2-1=2), and the new item then lands at index 3.
            if (Index < Count - 1)
            {
                _histories.RemoveRange(Index + 1, (Count - Index - 1));
            }

            _histories.Add(item);
            ++Index;

            // Only one entry can be over the limit here, since each push adds one; the cursor
            // moves back with the removed entry.
            if (Count > _maxCount)
            {
                _histories.RemoveAt(0);
                --Index;
                HasDroppedOldest = true;
            }

            TrimByTotalSize();
        }
        private void TrimByTotalSize()
        {
            if (_sizeOf == null)
            {
                return;
            }

            // Recomputes the total over all entries on each push, then drops the oldest entries
            // until it fits or only two remain.
            long total = _histories.Sum(_sizeOf);
            while (total > _maxTotalSize && Count > MinKeepCount)
            {
                total -= _sizeOf(_histories[0]);
                _histories.RemoveAt(0);
                --Index;
                HasDroppedOldest = true;
            }
        }

        /// <summary>
        /// The cursor can't go before the first entry; with an empty history (cursor -1) both
        /// CanUndo and CanRedo are false.
        /// </summary>
        public bool CanUndo => Index > 0;

        public bool CanRedo => Index < Count - 1;

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }

            --Index;
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }

            ++Index;
        }

        public T CurrentItem => _histories.Get(Index);
    }
}
