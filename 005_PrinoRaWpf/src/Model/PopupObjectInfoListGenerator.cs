/*
 * Builds two fixed lists of popup entries in the constructor, one for text objects and one for
 * shapes. Each entry pairs an ObjectId with an icon template name and a caption read from the
 * Resource strings, so captions reflect the resource culture in effect when the instance is
 * created. Nothing rebuilds the lists later.
 */
using Prism.Mvvm;
using PrinoRa.Wpf.Properties.Resx;
using System.Collections.ObjectModel;

namespace PrinoRa.Wpf.Model
{
    /// <inheritdoc cref="IPopupObjectInfoListGenerator"/>
    /// <summary>
    /// ポップアップデータを生成クラス<br/>
    /// シングルトンインスタンス
    /// </summary>
    internal class PopupObjectInfoListGenerator : IPopupObjectInfoListGenerator
    {

        /// <summary>
        /// With private setters, both collection references are fixed here, though items can still
        /// be added or removed through the ObservableCollection itself.
        /// </summary>
        public PopupObjectInfoListGenerator()
        {
            // Entries appear in the order listed, which is the order bound views receive them.
            TextPopupObjectInfoList = new ObservableCollection<PopupObjectInfo>(
                [
                    new PopupObjectInfo(PopupObjectInfo.ObjectId.Fixed_Text, "TextIconTemplate", Resource.ELblToolBarTxtFitToPaper),
                    new PopupObjectInfo(PopupObjectInfo.ObjectId.Horizontal_Text, "TextHorizontalIconTemplate", Resource.ELblToolBarTxtHorizontalText),
                    new PopupObjectInfo(PopupObjectInfo.ObjectId.Vertical_Text, "TextVerticalIconTemplate", Resource.ELblToolBarTxtVerticalText)
                ]);

            // Shapes begin at Rectangle; ObjectId.Line has an entry in neither list.
            ShapePopupObjectInfoList = new ObservableCollection<PopupObjectInfo>(
                [
                    new PopupObjectInfo(PopupObjectInfo.ObjectId.Rectangle, "ShapeRectangleIconTemplate", Resource.ELblToolBarShapeRect),
                    new PopupObjectInfo(PopupObjectInfo.ObjectId.Rounded_Rectangle, "ShapeRoundedRectangleIconTemplate", Resource.ELblToolBarShapeRudRect),
                    new PopupObjectInfo(PopupObjectInfo.ObjectId.Ellipse, "ShapeEllipseIconTemplate", Resource.ELblToolBarShapeOval)
                ]);
        }

        /// <inheritdoc cref="IPopupObjectInfoListGenerator.TextPopupObjectInfoList"/>
        public ObservableCollection<PopupObjectInfo> TextPopupObjectInfoList { get; private set; }
        /// <inheritdoc cref="IPopupObjectInfoListGenerator.ShapePopupObjectInfoList"/>
        public ObservableCollection<PopupObjectInfo> ShapePopupObjectInfoList { get; private set; }
    }
}
