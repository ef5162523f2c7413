/*
 * Models template listings. TemplateDisplayModel ties category fields to one template's
 * ContentDisplayModel, and TemplateHeaderDisplayModel carries the same category data without
 * content for group headers. ContentDisplayModel holds the template file, usage paths, sample
 * image, rotation and tape details. AsHeader derives a header from any entry by copying its
 * category fields. Each type's ToString gives the text a list shows: the content name for entries
 * and the category name for headers.
 */
namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class TemplateDisplayModel
    {
        public string CategoryId { get; set; } = default!;
        public string CategoryName { get; set; } = default!;
        public string CategoryDisplayName { get; set; } = default!;
        public string? CategoryThumbnailPath { get; set; }
        /// <summary>
        /// This is left null when the entry is built through the parameterless constructor or
        /// without this argument.
        /// </summary>
        public ContentDisplayModel ContentDisplayModel { get; set; } = default!;

        public TemplateDisplayModel() { }

        public TemplateDisplayModel(
            string categoryId,
            string categoryName,
            string categoryDisplayName,
            string? categoryThumbnailPath,
            ContentDisplayModel contentDisplayModel = null)
        {
            CategoryId = categoryId;
            CategoryName = categoryName;
            CategoryDisplayName = categoryDisplayName;
            CategoryThumbnailPath = categoryThumbnailPath;
            ContentDisplayModel = contentDisplayModel;
        }

        public override string ToString()
        {
            // Requires ContentDisplayModel to be set; header entries override this method because
            // they carry no content.
            return ContentDisplayModel.ToString();
        }

        /// <summary>
        /// The header gets only the four category fields, and its ContentDisplayModel stays unset.
        /// </summary>
        public TemplateHeaderDisplayModel AsHeader()
        {
            var headerModel = new TemplateHeaderDisplayModel(
                CategoryId,
                CategoryName,
                CategoryDisplayName,
                CategoryThumbnailPath
            );
            return headerModel;
        }
    }

    public class TemplateHeaderDisplayModel : TemplateDisplayModel
    {
        public TemplateHeaderDisplayModel() { }
        /// <summary>
        /// The base parameterless constructor runs first, so content starts unset and only the
        /// category fields are filled.
        /// </summary>
        public TemplateHeaderDisplayModel(
            string categoryId,
            string categoryName,
            string categoryDisplayName,
            string? categoryThumbnailPath)
        {
            CategoryId = categoryId;
            CategoryName = categoryName;
            CategoryDisplayName = categoryDisplayName;
            CategoryThumbnailPath = categoryThumbnailPath;
        }

        public override string ToString()
        {
            return CategoryDisplayName;
        }
    }

    public class ContentDisplayModel
    {
        public string ContentID { get; set; } = default!;
        public string LbxFilePath { get; set; } = default!;
        public string UsagePath { get; set; } = default!;
        /// <summary>
        /// A separate ordering key, kept apart from UsagePath so that the sort order can differ
        /// from it.
        /// </summary>
        public string UsagePathForSort { get; set; } = default!;
        public string SamplePath { get; set; } = default!;
        public System.Windows.Media.Imaging.Rotation ThumbnailRotation { get; set; }
        public string DisplayName { get; set; } = default!;
        public string Note { get; set; } = default!;
        public string Version { get; set; } = default!;
        public TapeDisplayModel? TapeDisplayModel { get; set; }
        /// <summary>
        /// Defaults to false unless the constructor is told otherwise.
        /// </summary>
        public bool IsSolutionShowStoreUrl { get; set; }

        public ContentDisplayModel() { }

        /// <summary>
        /// Takes every content field by position; isShowStoreUrl is the only optional argument.
        /// </summary>
        public ContentDisplayModel(
            string contentId,
            string lbxFilePath,
            string usagePath,
            string usagePathForSort,
            string samplePath,
            System.Windows.Media.Imaging.Rotation thumbnailRoatation,
            string displayName,
            string note,
            string version,
            TapeDisplayModel? tapeDisplayInfo,
            bool isShowStoreUrl = false
            )
        {
            ContentID = contentId;
            LbxFilePath = lbxFilePath;
            UsagePath = usagePath;
            UsagePathForSort = usagePathForSort;
            SamplePath = samplePath;
            ThumbnailRotation = thumbnailRoatation;
            DisplayName = displayName;
            Note = note;
            Version = version;
            TapeDisplayModel = tapeDisplayInfo;
            IsSolutionShowStoreUrl = isShowStoreUrl;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
