/*
 * Contract for reading and storing lists of transfer file information keyed by printer model name.
 */
namespace PrinoRa.Wpf.Services;

/// <summary>
/// 転送ファイルの情報を管理する為のインターフェイス
/// </summary>
public interface ITransferInfoService
{
    List<TransferFileInfo> GetModelFileInfo(string modelName);

    bool AddOrChangeModelFileInfo(string modelName, List<TransferFileInfo> info);
}
