/*
 * Describes the shapes offered in a shape popup and builds their list. ShapePopupObjectInfo is a
 * read-only record of shape id, icon resource name, display text and a PtObject kind. The
 * generator's constructor fills an ObservableCollection with four entries in a fixed order: line,
 * rectangle, rounded rectangle, ellipse. Display text comes from the Resx resources.
 */
using System.Collections.ObjectModel;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.Model
{
  public class ShapePopupObjectInfo
  {
    /// <summary>
    /// Values are explicit and start at 1, so the numbers stay the same if members are reordered.
    /// </summary>
    public enum ShapeId : int
    {
      Line = 1,
      Rectangle = 2,
      Rounded_Rectangle = 3,
      Ellipse = 4,
    };
    /// <summary>
    /// Rect is 2 by implicit numbering after Poly = 1; line uses Poly and the three closed shapes
    /// use Rect.
    /// </summary>
    public enum PtObject : int { Poly = 1, Rect };

    public ShapeId Id { get; }
    public string IconResourceName { get; } = null;
    public string Text { get; } = null;
    public PtObject Obj { get; }

    public ShapePopupObjectInfo(ShapeId id, string? iconName, string text, PtObject obj)
    {
      Id = id;
      IconResourceName = iconName;
      Text = text;
      Obj = obj;
    }

  }

  class ShapePopupObjectInfoListGenerator : IShapePopupObjectInfoListGenerator
  {
    public ObservableCollection<ShapePopupObjectInfo> ShapePopupObjectInfoList { get; private set; }

    public ShapePopupObjectInfoListGenerator()
    {
      // The list is created empty and filled once here; the setter is private, so outside code can
      // change it only through the collection itself.
      ShapePopupObjectInfoList = [];

      ShapePopupObjectInfo.ShapeId shapeId1 = ShapePopupObjectInfo.ShapeId.Line;
      string text1 = Resource.ELblToolBarLine;
      ShapePopupObjectInfo.PtObject objId1 = ShapePopupObjectInfo.PtObject.Poly;
      var lineInfo = CreateShapePopupObjectInfo(shapeId1, "ShapeLineIconTemplate", text1, objId1);
      ShapePopupObjectInfoList.Add(lineInfo);

      ShapePopupObjectInfo.ShapeId shapeId2 = ShapePopupObjectInfo.ShapeId.Rectangle;
      string text2 = Resource.ELblToolBarShapeRect;
      ShapePopupObjectInfo.PtObject objId2 = ShapePopupObjectInfo.PtObject.Rect;
      var rectangleInfo = CreateShapePopupObjectInfo(shapeId2, "ShapeRectangleIconTemplate", text2, objId2);
      ShapePopupObjectInfoList.Add(rectangleInfo);

      ShapePopupObjectInfo.ShapeId shapeId3 = ShapePopupObjectInfo.ShapeId.Rounded_Rectangle;
      string text3 = Resource.ELblToolBarShapeRudRect;
      ShapePopupObjectInfo.PtObject objId3 = ShapePopupObjectInfo.PtObject.Rect;
      var roundedRectangleInfo = CreateShapePopupObjectInfo(shapeId3, "ShapeRoundedRectangleIconTemplate", text3, objId3);
      ShapePopupObjectInfoList.Add(roundedRectangleInfo);

      ShapePopupObjectInfo.ShapeId shapeId4 = ShapePopupObjectInfo.ShapeId.Ellipse;
      string text4 = Resource.ELblToolBarShapeOval;
      ShapePopupObjectInfo.PtObject objId4 = ShapePopupObjectInfo.PtObject.Rect;
      var ellipseInfo = CreateShapePopupObjectInfo(shapeId4, "ShapeEllipseIconTemplate", text4, objId4);
      ShapePopupObjectInfoList.Add(ellipseInfo);
    }

    /// <summary>
    /// Plain wrapper around the constructor with no validation or caching.
    /// </summary>
    private ShapePopupObjectInfo CreateShapePopupObjectInfo(ShapePopupObjectInfo.ShapeId id, string iconName, string text, ShapePopupObjectInfo.PtObject obj)
    {
      return new ShapePopupObjectInfo(id, iconName, text, obj);
    }

  }
}
