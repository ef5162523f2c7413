/*
 * Pairs a plain favourite record, with name, object data and thumbnail held as Base64 strings,
 * with a bindable view model built from it for a favourites list. The view model decodes the
 * thumbnail once in its constructor, keeps Name, selection and in-place rename state as
 * change-notifying properties, and turns the object data back into bytes only when an external
 * drag asks for it. Renaming in progress suppresses dragging.
 */
using System;
using System.Windows.Media.Imaging;
using PrinoRa.Wpf.Behaviors;
using PrinoRa.Wpf.Utils;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

public class FavoriteItem
{
    public string Name { get; set; }
    public string ObjectData { get; set; }
    public string ThumbnailData { get; set; }
}

public class FavoritePreviewData : BindableBase, IDragSuppressible, IExternalDragPayloadProvider
{
    private string _name;
    private bool _isEditing;
    private string _editingName;
    private bool _isSelected;

    /// <summary>
    /// Name is copied into the bindable field, so later edits to the view model do not flow back
    /// into the source FavoriteItem.
    /// </summary>
    public FavoritePreviewData(FavoriteItem item)
    {
        _name = item.Name;
        ObjectData = item.ObjectData;
        ThumbnailImage = DecodeThumbnail(item.ThumbnailData);
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public bool IsEditing
    {
        get => _isEditing;
        set => SetProperty(ref _isEditing, value);
    }

    public string EditingName
    {
        get => _editingName;
        set => SetProperty(ref _editingName, value);
    }

    public BitmapImage ThumbnailImage { get; }

    public string ObjectData { get; }

    /// <summary>
    /// Dragging is blocked while the name is being edited, so a text drag inside the rename box
    /// does not start an item drag.
    /// </summary>
    bool IDragSuppressible.IsDragSuppressed => IsEditing;

    /// <summary>
    /// Decodes on every call and returns null for empty or malformed Base64, so a bad record yields
    /// no drag data instead of an exception.
    /// </summary>
    byte[] IExternalDragPayloadProvider.GetExternalDragPayload()
    {
        if (string.IsNullOrEmpty(ObjectData))
        {
            return null;
        }

        try
        {
            return Convert.FromBase64String(ObjectData);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static BitmapImage DecodeThumbnail(string thumbnailDataBase64)
    {
        if (string.IsNullOrEmpty(thumbnailDataBase64))
        {
            return null;
        }

        try
        {
            byte[] thumbnailData = Convert.FromBase64String(thumbnailDataBase64);
            using var stream = new System.IO.MemoryStream(thumbnailData);
            return SaveBitmapUtil.GenerateBitmapPreview(stream);
        }
        catch (Exception ex) when (ex is FormatException or NotSupportedException or ArgumentException)
        {
            return null;
        }
    }
}
