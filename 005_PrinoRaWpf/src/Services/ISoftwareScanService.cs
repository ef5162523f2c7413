using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;
public interface ISoftwareScanService
{
    /// <summary>
    /// 使用しているP-touch Editorの情報を取得する
    /// </summary>
    /// <returns>PnPモデル情報</returns>
    SoftwareInformation GetSoftwareInformation();

    /// <summary>
    /// 使用してるWindowsの情報を取得する
    /// </summary>
    /// <returns>Windows情報</returns>
    SystemInformation GetSystemInformation();

    /// <summary>
    /// サポートしてるプリンタの情報を取得する
    /// </summary>
    /// <returns>プリンタ情報</returns>
    List<PrinterDriverInformation> GetSupportPrinterInformation();

    /// <summary>
    /// 接続してるプリンタ情報を取得する
    /// </summary>
    /// <returns>プリンタ情報</returns>
    List<PrinterStatusInformation> GetPrinterStatusInformation();

    /// <summary>
    /// PTCファイルに保存する
    /// </summary>
    bool SaveInfoDataToPTCFile(SoftwareScanInformation softwareScanInfo, string filePath);
}
