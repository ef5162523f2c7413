/*
 * Groups frame previews under one category name and carries a bitmap width and height for the
 * group.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class FrameCategoryPreviews
    {
        private readonly bool _isHead;
        /// <summary>
        /// A header group reserves 40 units for its title row, and other groups get 0.
        /// </summary>
        public int GridHeight => _isHead ? 40 : 0;
        public string CategoryName { get; }
        public List<FrameItemPreview> FrameItemPreviews { get; }

        public int BitmapWidth { get; }
        public int BitmapHeight { get; }

        public FrameCategoryPreviews(string categoryName, IEnumerable<FrameItemPreview> frameItemPreviews, int bitmapWidth, int bitmapHeight, bool isHead)
        {
            CategoryName = categoryName;
            FrameItemPreviews = new List<FrameItemPreview>(frameItemPreviews);
            BitmapWidth = bitmapWidth;
            BitmapHeight = bitmapHeight;
            _isHead = isHead;
        }

        public FrameCategoryPreviews Clone()
        {
            // Each frame preview is cloned into a fresh, unselected instance, so the copy shares
            // no preview objects with this group.
            return new FrameCategoryPreviews(CategoryName, FrameItemPreviews.Select(preview => preview.Clone()).ToList(), BitmapWidth, BitmapHeight, _isHead);
        }
    }
}
