namespace LbxFile;

/// <summary>
/// Path holds the full path of the .lbx file; FileName its bare file name.
/// </summary>
public class LbxFileData(string path)
{
    public string Path { get; } = path;
    public string FileName { get; private set; } = System.IO.Path.GetFileName(path);
    public string ThumbnailPath { get; private set; } = string.Empty;
    public int? MediaWidth { get; private set; }
    public int? MediaHeight { get; private set; }
    public DateTime? CreatedDate { get; private set; }

    public void SetThumbnailPath(string path)
    {
        ThumbnailPath = path;
    }
}
