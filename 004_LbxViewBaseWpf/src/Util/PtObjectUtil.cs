/*
 * Sets up newly created label objects: default properties per object kind, fitting of imported
 * images, shape kind, and a sequential name. It also walks an object tree that can nest text inner
 * objects, table or cable cells and group members, depth first. The name counter is kept per
 * document in a static map, so every naming call for the same ILbx draws from one running
 * sequence. Link lookups and object naming both rely on that tree walk.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LbxViewBase.Wpf.Models;
using LibLbx;

namespace LbxViewBase.Wpf.Util;

public static class PtObjectUtil
{
    /// <summary>
    /// Holds the running name counter for each document, keyed by the ILbx instance. Entries are
    /// only ever overwritten, never removed.
    /// </summary>
    private static readonly Dictionary<ILbx, int> ObjectsCountMap = [];

    public static void SetPtObjectsCount(this ILbx lbx, int objectsCount)
    {
        ObjectsCountMap[lbx] = objectsCount;
    }

    /// <summary>
    /// A document that has never been counted yields 0, so its first named object gets the suffix
    /// 1.
    /// </summary>
    public static int GetPtObjectsCount(this ILbx lbx)
    {
        return ObjectsCountMap.TryGetValue(lbx, out var count) ? count : 0;
    }

    /// <summary>
    /// Picks defaults by the runtime type of the object, and the first matching case wins. Kinds
    /// with no case, such as bitmaps and shapes, are left untouched.
    /// </summary>
    public static void SetInitialValue(in IPtObj ptObj, string? defaultFontName = null)
    {
        switch (ptObj)
        {
            case ITextObj textObj:
                // The font name is applied only when a non-empty name is given; otherwise the text
                // keeps its current font.
                textObj.SetInitOption(TextInitOption.TextWidth);

                textObj.SetTextHAlign(TextHAlign.Left);
                if (!string.IsNullOrEmpty(defaultFontName))
                {
                    textObj.SetFontName(defaultFontName);
                }

                break;
            case IFrameObj frameObj:
                var frameProperty = frameObj.GetFrameProperty();
                frameProperty.IsStretchedCenterOnly = true;
                frameProperty.Category = FrameCategory.Basic;
                frameProperty.Style = 0;
                frameObj.SetFrameProperty(frameProperty);
                break;
            // A category is chosen only if the library returns a non-empty category list. Either
            // way the property is written back, so an empty list leaves the clipart's own values
            // in place.
            case IClipartObj clipartObj:
                var clipartProperty = clipartObj.GetClipartProperty();
                var categoryList = clipartObj.GetCategoryList();
                if ((categoryList != null) && categoryList.Length > 0)
                {
                    clipartProperty.CategoryName = categoryList[0];
                    clipartProperty.Index = 0;
                    clipartProperty.Mode = ClipartCategoryMode.PrinoRa;
                }

                clipartObj.SetClipartProperty(clipartProperty);
                break;
            case ITableObj tableObj:
                var tableProperty = tableObj.GetTableProperty();
                // Size(2, 3) gives a table 2 wide and 3 high. Automatic sizing is off, so this
                // size is kept.
                var size = new Size(2, 3);
                tableProperty.IsAutoSize = false;
                tableProperty.CanKeepSize = true;
                tableProperty.Size = size;
                tableObj.SetTableProperty(tableProperty);
                break;
            // The protocol is forced to CODE128 before delegating, so the barcode helper always
            // fills CODE128 sample data and settings here.
            case IBarcodeObj barcodeObj:
                var barcodeProperty = barcodeObj.GetBarcodeProperty();
                barcodeProperty.Protocol = BarcodeProtocol.CODE128;
                PtBarcodeObjectUtil.SetInitialValue(in barcodeProperty);
                barcodeObj.SetBarcodeProperty(barcodeProperty);
                break;
            case IDateTimeObj dateTimeObj:
                var dateTimeProperty = dateTimeObj.GetDateTimeProperty();
                dateTimeProperty.Mode = DateTimeMode.Date;
                dateTimeProperty.Format = 25;
                dateTimeProperty.AdditionPeriod = 0;
                dateTimeProperty.IsAddition = true;
                dateTimeProperty.IsCurrentDateTimeWhenPrinting = true;
                dateTimeObj.SetDateTimeProperty(dateTimeProperty);
                break;
        }
    }

    /// <summary>
    /// Loads the file, shrinking it if it is too large, and imports it under its file path. It then
    /// fits the object into the printable area. The stream is disposed when the method returns,
    /// after Import has read it.
    /// </summary>
    public static void SetInitialValue(in IBitmapObj obj, string filePath, ILbx lbx)
    {
        using var memoryStream = LoadBitmapFile(filePath);
        obj.Import(filePath, memoryStream);
        SetPtObjPrintableRect(obj, lbx);
    }

    public static void SetInitialValue(in IBitmapObj obj, MemoryStream memoryStream, ILbx lbx)
    {
        // The import name comes from ClipboardUtil for this document. The stream stays owned by
        // the caller and is not disposed here.
        obj.Import(ClipboardUtil.GenerateClipboardName(lbx), memoryStream);
        SetPtObjPrintableRect(obj, lbx);
    }

    /// <summary>
    /// Runs only when the document reports a printable rectangle. The target area then runs from
    /// the object's current top-left corner to the printable area's bottom-right corner.
    /// </summary>
    static void SetPtObjPrintableRect(IBitmapObj obj, ILbx lbx)
    {
        var rect = Rectangle.Empty;
        if (lbx.GetPrintableRect(ref rect))
        {
            rect.Width = rect.Right - obj.Position.X;
            rect.Height = rect.Bottom - obj.Position.Y;
            rect.Location = obj.Position.Location;
            SetPtObjRect(obj, rect);
        }
    }

    static MemoryStream LoadBitmapFile(string filePath)
    {
        using var img = Image.FromFile(filePath);
        // WMF and EMF files are vector formats, so they are passed through byte for byte and never
        // resized.
        if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Wmf.Guid
            || img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Emf.Guid)
        {
            return new MemoryStream(File.ReadAllBytes(filePath));
        }

        const int maxLength = 4000;

        // A raster image larger than 4000 pixels on either side is scaled so that its longer side
        // becomes 4000. For example, 8000×6000 gives a ratio of 0.5 and an output of 4000×3000.
        if (img.Width > maxLength || img.Height > maxLength)
        {
            double ratio = (double)maxLength / Math.Max(img.Width, img.Height);
            double destWidth = img.Width * ratio;
            double destHeight = img.Height * ratio;
            var bitmap = new Bitmap(img, (int)destWidth, (int)destHeight);

            var memoryStream = new MemoryStream();
            // The resized bitmap is re-encoded in the source image's format, and the stream is
            // rewound so the importer reads from the start.
            bitmap.Save(memoryStream, img.RawFormat);
            memoryStream.Position = 0;
            return memoryStream;
        }
        return new MemoryStream(File.ReadAllBytes(filePath));
    }

    /// <param name="rect"> lbx単位 </param>
    public static void SetPtObjRect(in IPtObj ptObj, Rectangle rect)
    {
        // Scales the object's current size by one factor, the smaller of the width and height
        // ratios, so the aspect ratio is kept and the result fits inside rect. For example, a
        // 200×100 object and a 300×300 rect give ratios of 1.5 and 3, so the object becomes
        // 300×150 at rect's location.
        var posProperty = ptObj.GetPosProperty();
        double ratioWidth = rect.Width / (double)posProperty.Pos.Width;
        double ratioHieht = rect.Height / (double)posProperty.Pos.Height;
        double ratio = Math.Min(ratioWidth, ratioHieht);
        posProperty.Pos = new Rectangle(rect.Location, new Size((int)(posProperty.Pos.Size.Width * ratio), (int)(posProperty.Pos.Size.Height * ratio)));
        ptObj.SetPosProperty(posProperty);
    }

    /// <summary>
    /// Sets the shape kind only when the object type and the requested shape agree; any other
    /// pairing leaves the object as it was.
    /// </summary>
    public static void SetInitialValue(in IPtObj ptObj, ILbxObjectHandler.ShapeObjectType initObj, Rectangle position)
    {
        switch (ptObj)
        {
            case IPolyObj polyObj:
                switch (initObj)
                {
                    case ILbxObjectHandler.ShapeObjectType.Polygon:
                        polyObj.Shape = PolyShape.Polygon;
                        return;
                    case ILbxObjectHandler.ShapeObjectType.PolyLine:
                        polyObj.Shape = PolyShape.PolyLine;
                        return;
                    // A line gets its two end points from the position's top-left and bottom-right
                    // corners. Polygon and PolyLine receive no points here.
                    case ILbxObjectHandler.ShapeObjectType.Line:
                        polyObj.Shape = PolyShape.Line;
                        polyObj.AddPoint(position.Location);
                        polyObj.AddPoint(new Point(position.Right, position.Bottom));
                        return;
                    default:
                        return;
                }
            case IRectObj rectObj:
                switch (initObj)
                {
                    case ILbxObjectHandler.ShapeObjectType.Rectangle:
                        rectObj.Shape = RectShape.Square;
                        return;
                    case ILbxObjectHandler.ShapeObjectType.RoundRectangle:
                        rectObj.Shape = RectShape.Round;
                        return;
                    case ILbxObjectHandler.ShapeObjectType.Ellipse:
                        rectObj.Shape = RectShape.Ellipse;
                        return;
                }
                return;
        }
    }

    /// <summary>
    /// Names the object by its kind plus the document's next counter value, such as "Text3".
    /// Nothing happens when lbx is null or when the document holds no objects, counting empty table
    /// cells.
    /// </summary>
    public static void SetObjectName(this IPtObj ptObj, ILbx lbx)
    {
        if (lbx == null)
        {
            return;
        }

        var ptObjects = lbx.GetPtObjects();
        var objs = EnumerateAllPtObjects(ptObjects, countEmptyCell: true).ToList();
        if (objs.Count <= 0)
        {
            return;
        }

        // The counter is advanced before the type switch, so even an object whose kind has no case
        // uses up a number.
        var objectsCount = GetPtObjectsCount(lbx) + 1;
        SetPtObjectsCount(lbx, objectsCount);

        objs.RemoveAll(x => x.Equals(ptObj));

        //オブジェクトの型を取得し、名前をセットする
        switch (ptObj)
        {
            case ITextObj obj:
                SetName(obj, "Text");
                break;
            case IBarcodeObj obj:
                SetName(obj, "Barcode");
                break;
            case IFrameObj obj:
                SetName(obj, "Frame");
                break;
            case ITableObj obj:
                SetName(obj, "Table");
                break;
            case IBitmapObj obj:
                SetName(obj, "Image");
                break;
            case IClipartObj obj:
                SetName(obj, "Symbol");
                break;
            case IDateTimeObj obj:
                SetName(obj, "DateTime");
                break;
            case IPolyObj obj:
                SetName(obj, "Shape");
                break;
            case IRectObj obj:
                SetName(obj, "Shape");
                break;
            case ICableObj obj:
                SetName(obj, "Cable Labeling");
                break;
            case IGroupObj obj:
                SetName(obj, "Group");
                break;
        }

        // The local function captures objectsCount, so every branch uses the number just stored
        // for the document.
        void SetName(IPtObj ptObj, string objType)
        {
            var name = objType + objectsCount.ToString();
            var extraProperty = ptObj.GetExtraProperty();
            extraProperty.ObjectName = name;
            ptObj.SetExtraProperty(extraProperty);
        }
    }

    /// <summary>
    /// A cable is viewed as a table through its own AsTableObj; a plain table is returned as is,
    /// and anything else gives null.
    /// </summary>
    public static ITableObj? AsTableObj(this IPtObj? obj)
    {
        return obj switch
        {
            ICableObj cable => cable.AsTableObj(),
            ITableObj table => table,
            _ => null,
        };
    }

    /// <summary>
    /// Requests the cell range that starts at cell (1, 1) and spans the table's full Size.
    /// </summary>
    public static IPtObj[]? GetAllCellObjects(this ITableObj table)
    {
        return table.GetRangeObjects(new(new Point(1, 1), table.Size));
    }

    public static IEnumerable<IPtObj> EnumerateAllPtObjects(this ILbx lbx)
    {
        return EnumerateAllPtObjects(lbx.GetPtObjects());
    }

    /// <summary>
    /// Walks depth first and yields each object before its nested objects. The order is text inner
    /// objects, then table or cable cells, then group members. A null array yields nothing.
    /// </summary>
    public static IEnumerable<IPtObj> EnumerateAllPtObjects(
        this IPtObj[]? objects,
        bool countCableCell = true,
        bool insideTable = false,
        bool countEmptyCell = false,
        bool includeGroup = true)
    {
        if (objects == null)
        {
            yield break;
        }

        foreach (var obj in objects)
        {
            // Empty text is skipped only inside a table, when empty cells are not counted and the
            // text is not a database-merge field.
            if (obj is ITextObj txt && string.IsNullOrEmpty(txt.Text) && insideTable && !countEmptyCell && !txt.IsDbMerge)
            {
                // テーブル関連エラー抑止用
                continue;
            }
            yield return obj;

            // Inner objects of a text are walked with the default options, so the table and
            // empty-cell flags do not carry into them.
            if (obj is ITextObj textObj)
            {
                foreach (var innerObj in EnumerateAllPtObjects(textObj.GetInnerObjects()))
                {
                    yield return innerObj;
                }
            }
            // When countCableCell is false, cables are not converted, so only objects that are
            // themselves ITableObj have their cells walked.
            IPtObj? tableTarget = countCableCell ? obj.AsTableObj() : obj;
            if (tableTarget is ITableObj tableObj)
            {
                foreach (var cellObj in EnumerateAllPtObjects(tableObj.GetAllCellObjects(), countCableCell, true, countEmptyCell))
                {
                    yield return cellObj;
                }
            }
            // Group members keep the caller's flags, but includeGroup falls back to its default of
            // true for deeper levels.
            if (includeGroup && obj is IGroupObj groupObj)
            {
                foreach (var subObj in EnumerateAllPtObjects(groupObj.GetPtObjects(), countCableCell, insideTable, countEmptyCell))
                {
                    yield return subObj;
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Returns the first object, in walk order, that shares the child's LinkId and is marked
    /// Parent, or null if there is none.
    /// </summary>
    public static IPtObj? FindLinkObjectParent(ILbx lbx, IPtObj child)
    {
        return EnumerateAllPtObjects(lbx).FirstOrDefault(obj => obj.LinkId == child.LinkId && obj.LinkState == LinkStatus.Parent);
    }

    /// <summary>
    /// Lazy: the document is walked again each time the result is enumerated.
    /// </summary>
    public static IEnumerable<IPtObj> FindLinkObjectChildren(ILbx lbx, IPtObj parent)
    {
        return EnumerateAllPtObjects(lbx).Where(obj => obj.LinkId == parent.LinkId && obj.LinkState == LinkStatus.Child);
    }
}
