/*
 * Contract for asynchronous logging of key-value records: staging by category, general writes, and
 * printer firmware logs.
 */
namespace PrinoRa.Wpf.Services;

public interface ILoggerService
{
    Task StageLog(Dictionary<string, string> log, string logCategory);

    Task WriteLog(Dictionary<string, string> log);

    Task WritePrinterFirmwareLog(Dictionary<string, string> log);
}
