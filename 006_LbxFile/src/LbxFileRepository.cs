/*
 * Loads .lbx files from one directory on a background thread and gives each the path of a
 * same-named .bmp in that directory as its thumbnail. Any exception during the scan is swallowed,
 * so callers get an empty or partial list instead of an error.
 */
namespace LbxFile;

public interface ILbxFileRepository
{
    #region Method

    /// <summary>
    /// LBXファイルを読み込みます。
    /// </summary>
    /// <param name="path">LBXファイルのパス。</param>
    /// <returns>Task<List<LbxFileData>>。</returns>
    Task<List<LbxFileData>> LoadLbxFilesAsync(string path);

    #endregion
}

public class LbxFileRepository : ILbxFileRepository
{
    #region Method

    public Task<List<LbxFileData>> LoadLbxFilesAsync(string path)
    {
        return Task.Run(() =>
        {
            var files = new List<LbxFileData>();

            try
            {
                var names = Directory.GetFiles(path);
                // EndsWith here is case-sensitive, so a file named A.LBX is skipped.
                var lbxPathList = names.Where(name => name.EndsWith(".lbx")).ToList();
                var bmpPathList = names.Where(name => name.EndsWith(".bmp")).ToList();

                //  全てのLBXファイルを読み込みます。
                lbxPathList.ForEach(lbxPath =>
                {
                    LbxFileData lbxFile = new(lbxPath);

                    //  LBXファイル名から拡張子を除いた部分を抽出し、
                    //  同名BMPファイルのパスを取得、LBXファイル情報にBMPパスを与え、
                    //  LBXファイル一覧に該当ファイルを追加します。
                    var noExtName = Path.GetFileNameWithoutExtension(lbxPath);
                    // For tag.lbx this matches only a file named exactly tag.bmp; with no match,
                    // null is stored as the thumbnail path.
                    var bmpThumbnailPath = bmpPathList.FirstOrDefault(name => Path.GetFileName(name) == $"{noExtName}.bmp");
                    lbxFile.SetThumbnailPath(bmpThumbnailPath);
                    
                    files.Add(lbxFile);
                });
            }
            catch (Exception)
            {

            }

            return files;
        });
    }

    #endregion
}
