/*
 * Sources for paper settings: the printer, the driver default, or the last setting.
 */
namespace PrinoRa.Wpf.ViewModels;
public enum PaperSetting
{
    FromPrinter,
    FromDriverDefault,
    FromLastSetting
}
