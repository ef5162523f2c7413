using PrinoRa.Wpf.Model;
namespace PrinoRa.Wpf.Services;
public interface IInstoreCodeInfoService
{
    /// <summary>
    /// Formats registered under a protocol name by the user.
    /// </summary>
    List<FormatDetail> GetUserDefinedInfo(string protocolName);

    /// <summary>
    /// プロトコル情報を登録する
    /// </summary>
    /// <param name="protocolName">プロトコル名</param>
    /// <param name="info">プロトコルフォーマット情報</param>
    bool AddOrChangeUserDefinedInfo(string protocolName, List<FormatDetail> info);

    /// <summary>
    /// プロトコル情報を削除する
    /// </summary>
    /// <param name="protocolName">プロトコル名</param>
    /// <param name="formatNameToRemove">削除するフォーマット名</param>
    bool DeleteUserDefinedInfo(string protocolName, string formatNameToRemove);
}
