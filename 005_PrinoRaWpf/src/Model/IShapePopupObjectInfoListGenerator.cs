/*
 * Exposes one observable list of shape popup object info for binding.
 */
using System.Collections.ObjectModel;

namespace PrinoRa.Wpf.Model;

public interface IShapePopupObjectInfoListGenerator
{
    ObservableCollection<ShapePopupObjectInfo> ShapePopupObjectInfoList { get; }
}
