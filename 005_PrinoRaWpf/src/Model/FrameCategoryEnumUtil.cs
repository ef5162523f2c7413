/*
 * Converts between the LibLbx FrameCategoryId and FrameCategory enums through one fixed table, so
 * both directions stay consistent when a pair is added there.
 */
using LibLbx;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model
{
    public static class FrameCategoryEnumUtil
    {
        /// <summary>
        /// Each entry pairs same-named members, and the values are distinct, so the reverse lookup
        /// can match at most one key.
        /// </summary>
        private static readonly Dictionary<FrameCategoryId, FrameCategory> _frameCategoryDictionary =
            new() {
                        {FrameCategoryId.Basic, FrameCategory.Basic},
                        {FrameCategoryId.Thin, FrameCategory.Thin},
                        {FrameCategoryId.Thick, FrameCategory.Thick},
                        {FrameCategoryId.Special, FrameCategory.Special},
                        {FrameCategoryId.Special2, FrameCategory.Special2},
                        {FrameCategoryId.Special3, FrameCategory.Special3},
                        {FrameCategoryId.Special4, FrameCategory.Special4},
                        {FrameCategoryId.Special5, FrameCategory.Special5},
                        {FrameCategoryId.Special6, FrameCategory.Special6}
                    };

        /// <summary>
        /// Ids missing from the table go to ListUtil.Get with Basic passed as the default value.
        /// </summary>
        public static FrameCategory ToPtFrameCategory(this FrameCategoryId category) =>
            ListUtil.Get(_frameCategoryDictionary, category, FrameCategory.Basic);

        public static FrameCategoryId ToFrameCategory(this FrameCategory category)
        {
            // Categories not in the table yield Basic; otherwise a linear scan over the entries
            // returns the key whose value matches.
            return !_frameCategoryDictionary.ContainsValue(category)
                ? FrameCategoryId.Basic
                : _frameCategoryDictionary.First(x => x.Value == category).Key;
        }    
    }
}
