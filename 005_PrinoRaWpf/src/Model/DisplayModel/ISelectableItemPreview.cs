/*
 * Contract for a selectable preview item that raises change notifications. IsSelected is its only
 * writable member, and Clone returns another ISelectableItemPreview.
 */
using System.ComponentModel;

namespace PrinoRa.Wpf.Model.DisplayModel;

public interface ISelectableItemPreview : INotifyPropertyChanged
{
    bool IsVisible { get; }

    string CategoryName { get; }

    int Index { get; }

    string PreviewImagePath { get; }

    bool IsSelected { get; set; }

    PtSelectableObjectProperty ExportToObjectProperty();

    ISelectableItemPreview Clone();
}
