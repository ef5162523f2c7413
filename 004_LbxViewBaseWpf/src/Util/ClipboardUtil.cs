/*
 * Moves label objects, selected text and images between the document and the clipboard service.
 * Copy stores the objects as an exported byte block under a private format, adding plain text or a
 * bitmap when exactly one object is copied. Paste imports that block back, refuses it when it
 * would add a wrap cable to a document that already has one, and offsets each paste by a step that
 * grows with a static counter, which copy resets. Image paste takes PNG streams, bitmaps or
 * dropped image files, and the Exist methods report which kinds of data the clipboard holds.
 */
using LbxViewBase.Wpf.Services;
using LibLbx;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LbxViewBase.Wpf.Util;

public static class ClipboardUtil
{
    static readonly string CustomFormat = "P-touchEditor6";
    const string ClipboardName = "Clipboard";
    static readonly int ShiftX = 25;
    static readonly int ShiftY = 25;
    /// <summary>
    /// Number of pastes since the last copy, incremented before each paste is offset. The first
    /// paste after a copy calls MoveTo(25, 25) and the second MoveTo(50, 50); a cut starts the
    /// counter at -1, so its first paste calls MoveTo(0, 0).
    /// </summary>
    static int PasteCount = 0;

    public static void CopyPtObjects(IClipboardService clipboard, ILbx lbx, ICollection<IPtObj> ptObjects, bool isCut)
    {
        if (ptObjects.Count == 0)
        {
            return;
        }

        PasteCount = isCut ? -1 : 0;

        var rawValue = lbx.ExportObjects(ptObjects.ToArray());
        var data = new DataObject();
        data.SetData(CustomFormat, rawValue);
        // Only a lone object also gets a standard text or bitmap format next to the private one.
        if (ptObjects.Count == 1)
        {
            CopyGenericData(data, ptObjects.FirstOrDefault());
        }
        clipboard.SetDataObject(data);        
    }

    public static bool CutOrCopyTextObjSelectedText(IClipboardService clipboard, ITextObj textObj, bool isCut)
    {
        var selectedText = textObj.SelectedText;
        if (string.IsNullOrEmpty(selectedText))
        {
            return false;
        }

        if (isCut)
        {
            // Selection start and end may come in either order, so the smaller one is where the
            // removed span begins, and the caret collapses there after the cut.
            var startPos = Math.Min(textObj.SelectionStart, textObj.SelectionEnd);
            var newText = textObj.Text.Remove(startPos, selectedText.Length);
            textObj.Text = newText;
            textObj.SelectionStart = startPos;
            textObj.SelectionEnd = startPos;
        }

        var data = new DataObject();        
        data.SetData(DataFormats.UnicodeText, selectedText);
        clipboard.SetDataObject(data);
        return true;
    }

    static void CopyGenericData(IDataObject data, IPtObj ptObject)
    {
        if (ptObject is ITextObj text)
        {
            data.SetData(DataFormats.UnicodeText, text.Text);
            return;
        }
        if (ptObject is IBitmapObj bitmap)
        {
            var source = new Bitmap(bitmap.GetBitmapProperty(true).ImageData);            
            data.SetData(DataFormats.Bitmap, source);
        }
    }
    
    public static List<IPtObj> PastePtObjects(IClipboardService clipboard, ILbx lbx)
    {
        var objs = new List<IPtObj>();
        // Without the private byte format nothing is imported and the empty list is returned.
        if (clipboard.GetData(CustomFormat) is not byte[] rawValue)
        {
            return objs;
        }

        // This is checked before the import, so the objects about to be imported are not counted.
        var hasCableWrapObjs = lbx.GetPtObjects().OfType<ICableObj>().Any(obj => obj.GetProperties().Type == CableType.Wrap);
        IPtObj[] maybeCableWrapObjs = null;
        if (lbx.ImportObjects(rawValue, ref maybeCableWrapObjs))
        {
            // A second wrap-type cable is refused: every imported object, not only the cables, is
            // removed from the document again and an empty list is returned.
            if (hasCableWrapObjs && maybeCableWrapObjs.OfType<ICableObj>().Any(obj => obj.GetProperties().Type == CableType.Wrap))
            {
                foreach (var obj in maybeCableWrapObjs)
                {
                    lbx.Remove(obj);
                }
                return objs;
            }
           
            PasteCount++;
            // Linked imported objects are unlinked from the layout before they are moved.
            lbx.LayoutUnLink(maybeCableWrapObjs.Where((x) => x.LinkState ==  LibLbx.LinkStatus.Linked).ToArray());
            foreach (var obj in maybeCableWrapObjs)
            {
                obj.MoveTo(ShiftX * PasteCount, ShiftY * PasteCount);
                objs.Add(obj);
            }
        }
        return objs;
    }

    public static MemoryStream GetPasteImageData(IClipboardService clipboard)
    {
        var data = clipboard.GetDataObject();
        if (data == null)
        {
            return null;
        }

        // A ready PNG stream is returned as it is; only a plain bitmap is re-encoded below.
        var otherImage = data.GetData("PNG") as MemoryStream;
        if (otherImage != null)
        {
            return otherImage;
        }

        var image = data.GetData(DataFormats.Bitmap) as BitmapSource;
        if (image != null)
        {
            // Bgra32 bitmaps are converted to Rgb24 before encoding, which drops the alpha
            // channel.
            if (image.Format == System.Windows.Media.PixelFormats.Bgra32)
            {
                image = new FormatConvertedBitmap(image, System.Windows.Media.PixelFormats.Rgb24, null, 0);
            }

            var stream = new MemoryStream();
            var png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(image));
            png.Save(stream);
            // Rewinds the stream so the caller reads the PNG from its start.
            stream.Position = 0;

            return stream;
        }

        return null;
    }

    public static List<string> GetPasteImageFiles(IClipboardService clipboard)
    {
        var paths = new List<string>();
        var data = clipboard.GetDataObject();
        if (data == null)
        {
            return paths;
        }

        if (data.GetFormats().Contains(DataFormats.FileDrop))
        {
            var files = data.GetData(DataFormats.FileDrop) as string[];
            if (files != null && files.Length > 0)
            {
                // Keeps paths that exist and have an image extension, then only those that also
                // load as a bitmap, so the extension check runs before the slower load.
                paths = files.Where(FileKindUtil.IsSupportedImageFile).ToList().Where(FileKindUtil.IsActualImageFile).ToList();
            }
        }
        
        return paths;
    }

    public static string GenerateClipboardName(ILbx lbx)
    {
        // Looks for the smallest positive n not yet used by a bitmap named Clipboard<n> (ignoring
        // the extension) and returns Clipboard<n>.bmp. With Clipboard1 and Clipboard3 present, it
        // returns Clipboard2.bmp.
        var existIds = new List<int>();
        foreach (var bitmapObj in lbx.GetPtObjects().OfType<IBitmapObj>().ToList())
        {
            var name = Path.GetFileNameWithoutExtension(bitmapObj.GetBitmapProperty().ImageName);
            if (name.StartsWith(ClipboardName) && int.TryParse(name.Substring(ClipboardName.Length), out var id))
            {
                existIds.Add(id);
            }
        }
        int i;
        for (i = 1; existIds.Contains(i); i++);
        return ClipboardName + i.ToString() + ".bmp";
    }

    public static bool ExistPastePtObjectsOrPlainText(IClipboardService clipboard)
    {
        if (clipboard.GetData(CustomFormat) is byte[])
        {
            return true;
        }

        var text = clipboard.GetData(DataFormats.UnicodeText);
        // Plain text counts only when it is non-empty.
        return !string.IsNullOrEmpty(text?.ToString());
    }

    public static bool ExistPastePtObjects(IClipboardService clipboard)
    {
        return clipboard.GetData(CustomFormat) is byte[];
    }

    public static bool ExistPasteImages(IClipboardService clipboard)
    {
        var files = clipboard.GetData(DataFormats.FileDrop) as string[];
        // Dropped files count when at least one of them exists with an image extension; unlike
        // GetPasteImageFiles, their content is not loaded here.
        if (files != null && files.Any((x) => FileKindUtil.IsSupportedImageFile(x)))
        {
            return true;
        }

        return clipboard.ContainsImage();
    }

    public static bool ExistPasteCsvOrPlainText(IClipboardService clipboard)
    {
        var text = clipboard.GetData(DataFormats.CommaSeparatedValue) as string;
        if (text == null || string.IsNullOrEmpty(text))
        {
            // Without CSV text, any Unicode text value, even an empty one, counts as pasteable.
            return clipboard.GetData(DataFormats.UnicodeText)?.ToString() != null;
        }
        return true;
    }
}
