/*
 * Wraps a label object for list display with its name and a 52×52 preview bitmap. The constructors
 * differ in whether they also track selection or record a list index.
 */
using LibLbx;
using PrinoRa.Wpf.Utils;
using Prism.Mvvm;
using System.Windows.Media.Imaging;

namespace PrinoRa.Wpf.Model;

public class ObjectPreviewData : BindableBase
{
    public int ObjectIndex { get; }

    public IPtObj Object { get; }

    public string ObjectName { get; }

    public BitmapImage? ObjectPreviewImage { get; }

    private bool _isSelected;
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            SetProperty(ref _isSelected, value);
            // Runs the callback on every assignment, even when the value is unchanged.
            _updateSelectedObject?.Invoke();
        }
    }

    private readonly Action? _updateSelectedObject;

    public ObjectPreviewData(IPtObj ptObj)
    {
        Object = ptObj;
        ObjectName = ptObj.ObjectName;
        ObjectPreviewImage = CreatePreviewImage(ptObj);
    }

    public ObjectPreviewData(IPtObj ptObj, bool isSelected, Action? updateSelectedObject = null)
    {
        Object = ptObj;
        ObjectName = ptObj.ObjectName;
        // General-type cables get no preview image.
        if (ptObj is ICableObj cableObj && cableObj.GetProperties() is CableProperty { Type: CableType.General })
        {
            ObjectPreviewImage = null;
        }
        else
        {
            ObjectPreviewImage = CreatePreviewImage(ptObj);
        }
        // Stored before IsSelected is set, so the initial selection also triggers the callback.
        _updateSelectedObject = updateSelectedObject;
        IsSelected = isSelected;
    }

    public ObjectPreviewData(IPtObj ptObj, int index)
    {
        ObjectIndex = index;
        Object = ptObj;
        ObjectName = ptObj.ObjectName;
        ObjectPreviewImage = CreatePreviewImage(ptObj);
        // Text objects whose edit-on-print format is exactly "%U" take the list index as their
        // edit-on-print order.
        if (ptObj is ITextObj textObj && textObj.EditOnPrintFormat == "%U")
        {
            textObj.EditOnPrintOrder = index;
        }
    }

    private static BitmapImage? CreatePreviewImage(IPtObj ptObj)
    {
        // The thumbnail stream is disposed when this method returns, after the bitmap has been
        // built from it.
        using var stream = ObjectThumbnailRenderer.CreateThumbnailStream(ptObj, 52, 52);
        return SaveBitmapUtil.GenerateBitmapPreview(stream);
    }

}
