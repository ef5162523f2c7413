namespace LbxFile;

/// <summary>
/// Path holds the bare file name passed in by the repository, not the full path.
/// </summary>
public class LbxFileData(string path)
{
    public string Path { get; } = path;
    public string FileName { get; private set; } = string.Empty;
    public string ThumbnailPath { get; private set; } = string.Empty;
    public int? MediaWidth { get; private set; }
    public int? MediaHeight { get; private set; }
    public DateTime? CreatedDate { get; private set; }

    public void SetThumbnailPath(string path)
    {
        ThumbnailPath = path;
    }
}
