/*
 * Wraps Win32 dialogs and browser launch. The open, save and folder dialogs pass the chosen paths
 * to callbacks. The generic open variant instead runs a converter and returns its result, and the
 * save callback also receives an int.
 */
namespace PrinoRa.Wpf.Services;

public interface IWin32Service
{
    void OpenFileDialog(string title, string filter, Action<string> callback, string? initialDirectory = null, bool multiselect = false);

    T? OpenFileDialog<T>(string title, string filter, Func<string, T> callback, string? initialDirectory = null);

    void SaveFileDialog(string title, string filter, string fileName, Action<string, int> callback, string? initialDirectory = null);

    void FolderBrowserDialog(Action<string> callback);

    void OpenWebsite(string url);
}
