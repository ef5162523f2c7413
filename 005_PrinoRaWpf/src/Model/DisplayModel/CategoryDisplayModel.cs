/*
 * Selectable category entry holding an id, a display name and an optional thumbnail URL, which
 * stays null when the constructor is called without one.
 */
using LibEscloud;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class CategoryDisplayModel : SelectableBase
    {
        public string CategoryId { get; set; }

        public string DisplayName { get; set; }

        public string ThumbnailUrl { get; set; }

        public CategoryDisplayModel(string categoryId, string displayName, string thumbnailUrl = null)
        {
            CategoryId = categoryId;
            DisplayName = displayName;
            ThumbnailUrl = thumbnailUrl;
        }
    }
}
