/*
 * An immutable description of a file to load: its type, its path and, for content loads, a
 * category ID and a content ID.
 */
namespace PrinoRa.Wpf.Model;

public class LoadFileModel
{
    public LoadFileType FileType { get; }
    public string FilePath { get; }
    public string ContentCategoryId { get; }
    public string ContentId { get; }

    public LoadFileModel(LoadFileType fileType, string filePath)
    {
        FileType = fileType;
        FilePath = filePath;
        // The two-argument form sets both IDs to empty strings, not null.
        ContentCategoryId = "";
        ContentId = "";
    }

    public LoadFileModel(LoadFileType fileType, string filePath, string contentCategoryId, string contentId)
    {
        FileType = fileType;
        FilePath = filePath;
        ContentCategoryId = contentCategoryId;
        ContentId = contentId;
    }
}
