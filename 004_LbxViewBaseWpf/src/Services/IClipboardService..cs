/*
 * Abstracts WPF clipboard access: setting and reading an IDataObject, fetching data by format
 * name, and checking for an image.
 */
using System.Windows;

namespace LbxViewBase.Wpf.Services;

public interface IClipboardService
{
    void SetDataObject(IDataObject data);
    IDataObject GetDataObject();
    object GetData(string format);
    bool ContainsImage();
}
