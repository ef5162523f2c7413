/*
 * Checks that the repository lists only the .lbx files in a folder. Each one is paired with a
 * same-named .bmp as its thumbnail when that file exists, and a folder that does not exist gives
 * an empty list rather than an error.
 */
using LbxFile;
using Xunit;

public class LbxFileRepositoryTests
{
    [Fact]
    public async Task LoadLbxFilesAsync_ListsLabelsWithTheirThumbnails()
    {
        // The files are left empty, so the test depends on names and extensions alone. notes.txt
        // must not be listed, which is why the count is two.
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "tag.lbx"), "");
        File.WriteAllText(Path.Combine(dir, "tag.bmp"), "");
        File.WriteAllText(Path.Combine(dir, "plain.lbx"), "");
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "");

        var files = await new LbxFileRepository().LoadLbxFilesAsync(dir);

        Assert.Equal(2, files.Count);
        var tag = files.Single(f => f.FileName == "tag.lbx");
        Assert.Equal(Path.Combine(dir, "tag.lbx"), tag.Path);
        Assert.Equal(Path.Combine(dir, "tag.bmp"), tag.ThumbnailPath);
        Assert.Null(files.Single(f => f.FileName == "plain.lbx").ThumbnailPath);
    }

    [Fact]
    public async Task LoadLbxFilesAsync_MissingFolderGivesEmptyList()
    {
        // A fresh GUID under the temp path names a folder that does not exist.
        var files = await new LbxFileRepository().LoadLbxFilesAsync(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        Assert.Empty(files);
    }
}
