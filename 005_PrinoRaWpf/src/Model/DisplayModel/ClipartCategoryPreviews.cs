/*
 * Groups clipart previews under one category name for a list view.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class ClipartCategoryPreviews
    {
        private readonly bool _isHead;
        /// <summary>
        /// A group built with isHead true reserves 40 units of height for its header row, and other
        /// groups get 0.
        /// </summary>
        public int GridHeight => _isHead ? 40 : 0;
        public string CategoryName { get; }
        public List<ISelectableItemPreview> ClipartItemPreviews { get; }

        public ClipartCategoryPreviews(string categoryName, IEnumerable<ISelectableItemPreview> clipartItemPreviews, bool isHead)
        {
            CategoryName = categoryName;
            ClipartItemPreviews = [.. clipartItemPreviews];
            _isHead = isHead;
        }

        /// <summary>
        /// Each preview is copied through its own Clone, so the copy shares no preview objects with
        /// this group.
        /// </summary>
        public ClipartCategoryPreviews Clone() =>
            new(CategoryName, ClipartItemPreviews.Select(preview => preview.Clone()), _isHead);
    }
}
