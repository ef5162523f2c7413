/*
 * Gathers statistics about the objects of an ILbx document. ListAllObjects flattens the document's
 * objects through ListUp into a dictionary that holds one list per ObjectType value. The Count and
 * Collect extension methods then each read one or more of those lists and group them by a property
 * into counts. GetObjectType decides which list an object lands in. CountObjectsInsideTable builds
 * its own dictionary from table cells and changes its Text list in place, while CountShapeRotation
 * copies a list before adding to it, so the lists in a shared dictionary are not altered.
 */
using LbxViewBase.Wpf.Util;
using LibLbx;
using PrinoRa.Wpf.Extension;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrinoRa.Wpf.Utils
{
    public static class PtObjUtil
    {
        /// <summary>
        /// Every ObjectType gets an empty list before filling, because ListUp appends through the
        /// dictionary indexer, which needs each key to exist already.
        /// </summary>
        public static Dictionary<ObjectType, List<IPtObj>> ListAllObjects(this ILbx lbx)
        {
            var dic = new Dictionary<ObjectType, List<IPtObj>>();
            foreach (var objectType in EnumUtil.GetValues<ObjectType>())
            {
                dic.Add(objectType, new List<IPtObj>());
            }

            ListUp(dic, lbx.GetPtObjects());

            return dic;
        }

        /// <summary>
        /// When the dictionary comes from ListAllObjects, types without objects still appear here
        /// with a count of 0.
        /// </summary>
        public static Dictionary<ObjectType, int> CountAllObjects(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.ToDictionary(x => x.Key, x => x.Value.Count);

        /// <summary>
        /// Keys are the protocol enum names, so three QR codes and one PDF417 give QRCODE: 3 and
        /// PDF417: 1.
        /// </summary>
        public static Dictionary<string, int> CountBarcodeProtocols(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Barcode)
                .OfType<IBarcodeObj>()
                .GroupBy(x => x.GetBarcodeProperty().Protocol)
                .ToDictionary(x => x.Key.ToString(), x => x.Count());

        /// <summary>
        /// For each protocol this takes the largest joint count among its barcodes and keys it as
        /// "split_" plus the lowercased protocol name. Max over int? skips nulls and returns null
        /// when every value is null, and the Where then drops that protocol. Example: QR codes with
        /// counts null, 2 and 4 give split_qrcode: 4.
        /// </summary>
        public static Dictionary<string, int?> CollectBarcodeInfoMisc(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Barcode)
            .OfType<IBarcodeObj>()
            .GroupBy(x => x.GetBarcodeProperty().Protocol)
            .ToDictionary(x => $"split_{x.Key}".ToLower(), x => x.Max(barcode => GetBarcodeJointCount(barcode)))
            .Where(x => x.Value is not null)
            .ToDictionary(x => x.Key, x => x.Value);

        /// <summary>
        /// Returns the JointCount of the data that matches the protocol unless its Joint flag is
        /// false. Protocols not listed give null.
        /// </summary>
        private static int? GetBarcodeJointCount(IBarcodeObj barcodeObj)
        {
            var barcodeProperty = barcodeObj.GetBarcodeProperty();
            return barcodeProperty.Protocol switch
            {
                BarcodeProtocol.PDF417 => barcodeProperty.Pdf417Data.Joint is false ? null : barcodeProperty.Pdf417Data.JointCount,
                BarcodeProtocol.QRCODE => barcodeProperty.QrcodeData.Joint is false ? null : barcodeProperty.QrcodeData.JointCount,
                BarcodeProtocol.DATAMATRIX => barcodeProperty.DatamatrixData.Joint is false ? null : barcodeProperty.DatamatrixData.JointCount,
                BarcodeProtocol.MAXICODE => barcodeProperty.MaxicodeData.Joint is false ? null : barcodeProperty.MaxicodeData.JointCount,
                BarcodeProtocol.AZTECCODE => barcodeProperty.AzteccodeData.Joint is false ? null : barcodeProperty.AzteccodeData.JointCount,
                _ => null,
            };
        }

        /// <summary>
        /// Symbol counts keyed by font name are merged into the clipart counts keyed by category
        /// file name. The returned dictionary is the merged clipart one.
        /// </summary>
        public static Dictionary<string, int> CountClipartCategory(this Dictionary<ObjectType, List<IPtObj>> dic)
        {
            var clipartCounts = dic.Get(ObjectType.Clipart)
                .OfType<IClipartObj>()
                .GroupBy(x => x.CategoryFileName)
                .ToDictionary(x => x.Key, x => x.Count());

            var symbolCounts = dic.Get(ObjectType.Symbol)
                .OfType<ISymbolObj>()
                .GroupBy(x => x.GetSymbolProperty().FontName)
                .ToDictionary(x => x.Key, x => x.Count());

            clipartCounts.Merge(symbolCounts);

            return clipartCounts;
        }

        /// <summary>
        /// Reads lbx.GetPtObjects() directly rather than going through the enumeration and
        /// filtering in ListUp.
        /// </summary>
        public static int CountLockedObjects(ILbx lbx) =>
            lbx.GetPtObjects().Count(x => x.GetExtraProperty().LockMove);

        public static Dictionary<string, int> CountFrameCategories(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Frame)
            .OfType<IFrameObj>()
            .GroupBy(x => x.GetFrameProperty().Category)
            .ToDictionary(x => x.Key.ToString(), x => x.Count());

        /// <summary>
        /// The key is the image name's extension without its dot, with case kept, so "a.PNG" and
        /// "b.png" count under different keys and a name with no extension counts under "".
        /// </summary>
        public static Dictionary<string, int> CountBitmapExtension(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Image)
            .OfType<IBitmapObj>()
            .GroupBy(x => Path.GetExtension(x.GetBitmapProperty().ImageName).TrimStart('.'))
            .ToDictionary(x => x.Key, x => x.Count());

        /// <summary>
        /// Groups every entry of the Image list, with no IBitmapObj filter, by its rotation angle.
        /// </summary>
        public static Dictionary<string, int> CountBitmapRotation(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Image)
            .GroupBy(x => x.GetPosProperty().Angle)
            .ToDictionary(x => x.Key.ToString(), x => x.Count());

        //shapesには(rect, poly)のみを入れること
        public static Dictionary<string,int> CountShapeRotation(this Dictionary<ObjectType, List<IPtObj>> dic)
        {
            // The rects are appended to a copy of the poly list, so the lists held in dic stay
            // as they are for later counts.
            var shapes = new List<IPtObj>(dic.Get(ObjectType.Poly));
            var rects = dic.Get(ObjectType.Rect);
            shapes.AddRange(rects);

            return shapes
                .GroupBy(x => x.GetPosProperty().Angle)
                .ToDictionary(x => x.Key.ToString(), x => x.Count());
        }

        /// <summary>
        /// Poly and rect shapes are counted separately and then merged into the poly dictionary,
        /// keyed by the Shape value's name.
        /// </summary>
        public static Dictionary<string, int> CountShapeType(this Dictionary<ObjectType, List<IPtObj>> dic)
        {
            //poly
            var polyCounts = dic.Get(ObjectType.Poly)
                .OfType<IPolyObj>()
                .GroupBy(x => x.Shape)
                .ToDictionary(x => x.Key.ToString(), x => x.Count());
            //rect
            var rectCounts = dic.Get(ObjectType.Rect)
                .OfType<IRectObj>()
                .GroupBy(x => x.Shape)
                .ToDictionary(x => x.Key.ToString(), x => x.Count());
            
            polyCounts.Merge(rectCounts);

            return polyCounts;
        }

        /// <summary>
        /// Counts only objects that sit inside table cells, using its own freshly seeded dictionary
        /// so that a dictionary from ListAllObjects is left untouched. A null result from
        /// GetAllCellObjects is treated as no objects.
        /// </summary>
        public static Dictionary<string, int> CountObjectsInsideTable(this ILbx lbx)
        {
            var dic = new Dictionary<ObjectType, List<IPtObj>>();
            foreach (var objectType in EnumUtil.GetValues<ObjectType>())
            {
                dic.Add(objectType, new List<IPtObj>());
            }

            var tables = lbx.GetPtObjects().OfType<ITableObj>().ToList();
            var objectInTable = tables.SelectMany(x => x.GetAllCellObjects() ?? new IPtObj[0]).ToArray();
            ListUp(dic, objectInTable);

            int borderCount = 0;
            // Tables found among the cell objects are added to the list, so their cells also count
            // toward borderCount.
            tables.AddRange(dic[ObjectType.Table].OfType<ITableObj>());
            foreach (var table in tables)
            {
                var tableSize = table.Size;
                var objectCount = (table.GetAllCellObjects() ?? new IPtObj[0]).Length;
                // Each cell slot with no object counts once. A 3 by 2 table holding 4 cell objects
                // adds 3*2-4 = 2.
                borderCount += (tableSize.Width) * (tableSize.Height) - objectCount;
            }

            // This call must come before result is built. It removes empty text objects from the
            // Text list, so they are counted under "Null" instead of under Text.
            var emptyTextCount = RemoveEmptyTextObject(dic);

            // Types with no objects are left out here, unlike in CountAllObjects.
            var result = dic.Where(x => x.Value.Any()).ToDictionary(x => x.Key.ToString(), x => x.Value.Count);
            if ((borderCount + emptyTextCount) > 0)
            {
                // The "Null" key is added only when the combined total is positive.
                result.Add("Null", borderCount + emptyTextCount);
            }
            return result;
        }

        /// <summary>
        /// Removes text objects whose Text is null or empty and which are not DB-merge objects, and
        /// returns how many were removed. For example, 5 before and 3 after returns 2.
        /// </summary>
        private static int RemoveEmptyTextObject(Dictionary<ObjectType, List<IPtObj>> dic)
        {
            var text = dic[ObjectType.Text];
            var beforeAmount = text.Count;
            text.RemoveAll(x => string.IsNullOrEmpty(x.Text) && x.IsDbMerge is false);
            return beforeAmount - text.Count;
        }

        public static Dictionary<string, int> CountTextRotation(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Text)
            .GroupBy(x => x.GetPosProperty().Angle)
            .ToDictionary(x => x.Key.ToString(), x => x.Count());

        public static Dictionary<string, int> CountTextEffect(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Text)
            .OfType<ITextObj>()
            .GroupBy(x => x.GetFontProperty().Effect)
            .ToDictionary(x => x.Key.ToString(), x => x.Count());

        /// <summary>
        /// Groups on IsVertical, giving at most two keys.
        /// </summary>
        public static Dictionary<string, int> CountTextDirection(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Text)
            .OfType<ITextObj>()
            .GroupBy(x => x.IsVertical)
            .ToDictionary(x => x.Key ? "Vertical" : "Horizontal", x => x.Count());

        /// <summary>
        /// Only objects whose CanKumimoji is exactly CanKumi are counted.
        /// </summary>
        public static int CountTextKumimoji(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Text)
            .OfType<ITextObj>()
            .Count(x => x.CanKumimoji == KumiPossibility.CanKumi);

        public static Dictionary<string, int> CountTextFontname(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.Text)
            .OfType<ITextObj>()
            .GroupBy(x => x.GetFontProperty().FontName)
            .ToDictionary(x => x.Key, x => x.Count());

        /// <summary>
        /// Objects are grouped by the string GetFormatString builds from the property's Mode and
        /// Format, so different settings that give the same string share one key.
        /// </summary>
        public static Dictionary<string, int> CountDateTimeFormat(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic.Get(ObjectType.DateTime)
            .OfType<IDateTimeObj>()
            .GroupBy(x =>
            {
                var prop = x.GetDateTimeProperty();
                return x.GetFormatString(prop.Mode, prop.Format);
            })
            .ToDictionary(x => x.Key, x => x.Count());

        /// <summary>
        /// Only the Text, Barcode and Arrange entries are kept, keyed by ObjectType. An object
        /// counts when it is a DB-merge object whose MergeFieldStyle appears in joinedFields.
        /// </summary>
        public static Dictionary<ObjectType, int> CountConnectedField(this Dictionary<ObjectType, List<IPtObj>> dic,IList<string>joinedFields) =>
            dic
            .Where(x => x.Key is ObjectType.Text or ObjectType.Barcode or ObjectType.Arrange)
            .ToDictionary(x => x.Key, x => x.Value.Count(obj => obj.IsDbMerge && joinedFields.Contains(obj.GetDbMergeProperty().MergeFieldStyle)));

        /// <summary>
        /// Same three types, counting the objects whose LinkState is Parent.
        /// </summary>
        public static Dictionary<string, int> CountLinkedObjectParent(this Dictionary<ObjectType, List<IPtObj>> dic) =>
            dic
            .Where(x => x.Key is ObjectType.Text or ObjectType.Barcode or ObjectType.Arrange)
            .ToDictionary(x =>x.Key.ToString(), x => x.Value.Count(obj => obj.LinkState is LinkStatus.Parent));

        /// <summary>
        /// Parents and children are gathered from every list, whatever their type.
        /// </summary>
        public static Dictionary<string,int> CountLinkedObjectRelationship(this Dictionary<ObjectType, List<IPtObj>> dic)
        {
            var parents = dic.SelectMany(x => x.Value)
                .Where(x => x.LinkState is LinkStatus.Parent)
                .ToList();
            var children = dic.SelectMany(x => x.Value)
                .Where(x => x.LinkState is LinkStatus.Child)
                .ToList();

            // Each child is paired with the first parent that has the same LinkId, and the pair is
            // keyed "ParentType-ChildType", such as "Text-Barcode". When no parent matches, the
            // parent is null and GetObjectType returns (ObjectType)(-1) for it.
            return children
                .Select(c => (parent: parents.FirstOrDefault(p => p.LinkId == c.LinkId), child: c))
                .GroupBy(r => $"{GetObjectType(r.parent)}-{GetObjectType(r.child)}")
                .ToDictionary(x => x.Key, x => x.Count());
        }

        /// <summary>
        /// returnする時にdicのvalueを変更している
        /// </summary>
        private static void ListUp(Dictionary<ObjectType, List<IPtObj>> dic, IPtObj[]objects)
        {
            // Groups are appended, not assigned, so calling ListUp twice on the same dictionary
            // counts each object twice.
            foreach (var objGroupByObjType in PtObjectUtil
                .EnumerateAllPtObjects(objects, false, false, false, true)
                .ExcludeUnknownPtObjs()
                .GroupBy(GetObjectType)
                )
            {
                // The key always exists here, because unknown types are filtered out and the
                // dictionary is pre-seeded with every ObjectType value.
                dic[objGroupByObjType.Key].AddRange(objGroupByObjType);
            }
        }

        /// <summary>
        /// The arms are tested from top to bottom, so an object that implements several of these
        /// interfaces takes the first match. Anything unmatched, including null, maps to
        /// (ObjectType)(-1).
        /// </summary>
        public static ObjectType GetObjectType(IPtObj obj) => obj switch
        {
            IBarcodeObj => ObjectType.Barcode,
            ISymbolObj => ObjectType.Symbol,
            IRectObj => ObjectType.Rect,
            IPolyObj => ObjectType.Poly,
            IFrameObj => ObjectType.Frame,
            IBitmapObj => ObjectType.Image,
            IClipartObj => ObjectType.Clipart,
            IPictObj => ObjectType.Pict,
            IMontageObj => ObjectType.Montage,
            ICableObj => ObjectType.Cable,
            ITableObj => ObjectType.Table,
            IArrangeObj => ObjectType.Arrange,
            IDateTimeObj => ObjectType.DateTime,
            ITextObj => ObjectType.Text,
            ICalendarObj => ObjectType.Calendar,
            IBackgroundObj => ObjectType.Background,
            IGroupObj => ObjectType.Group,
            _ => (ObjectType)(-1)
        };

        /// <summary>
        /// Removes objects that GetObjectType cannot classify, so ListUp never looks up the
        /// (ObjectType)(-1) key.
        /// </summary>
        private static IEnumerable<IPtObj> ExcludeUnknownPtObjs(this IEnumerable<IPtObj> objs) =>
            objs.Where(obj => GetObjectType(obj) != (ObjectType)(-1));
    }
}
