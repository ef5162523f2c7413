/*
 * Frame thumbnail entry that exports its category and index as a frame property. The parameterless
 * constructor builds an invisible filler with index -1.
 */
using System;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class FrameItemPreview : SelectableBase
    {
        public FrameCategoryId CategoryId { get; }
        public int Index { get; }

        public string PreviewImagePath { get; }

        public bool IsVisible { get; } = true;

        /// <summary>
        /// Unlike the parameterless form, this constructor leaves IsVisible true whatever the image
        /// path is.
        /// </summary>
        public FrameItemPreview(FrameCategoryId categoryId, int index, string previewImagePath)
        {
            CategoryId = categoryId;
            Index = index;
            PreviewImagePath = previewImagePath;
        }

        public FrameItemPreview()
        {
            IsVisible = false;
            CategoryId = FrameCategoryId.Basic;
            Index = -1;
            PreviewImagePath = null;
        }

        public PtFrameProperty ExportToObjectProperty() => new() { FrameCategory = CategoryId, FrameIndex = Index };

        /// <summary>
        /// Selection is not copied, so the clone starts unselected.
        /// </summary>
        public FrameItemPreview Clone() => new FrameItemPreview(CategoryId, Index, PreviewImagePath);
    }
}
