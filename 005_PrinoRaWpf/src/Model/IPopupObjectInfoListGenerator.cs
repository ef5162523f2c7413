/*
 * Exposes observable lists of popup object info for text objects and for shape objects, suited to
 * binding.
 */
using System.Collections.ObjectModel;

namespace PrinoRa.Wpf.Model;

public interface IPopupObjectInfoListGenerator
{
    ObservableCollection<PopupObjectInfo> TextPopupObjectInfoList { get; }

    ObservableCollection<PopupObjectInfo> ShapePopupObjectInfoList { get; }
}
