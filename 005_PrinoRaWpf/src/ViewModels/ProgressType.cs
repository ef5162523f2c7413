/*
 * Kinds of progress shown: transfer, update download, media addition and printer file deletion.
 */
namespace PrinoRa.Wpf.ViewModels;
public enum ProgressType
{
    Transfer,
    UpdateDownload,
    AddMedia,
    DeletePrinterFile,
}
