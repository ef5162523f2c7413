/*
 * Puts a public face on the engine's bitmap object. Its image settings travel as one
 * BitmapProperty stored under the key "Bitmap", and setting them marks the object modified. Import
 * reads the bytes and stores them with the file name through SetBitmapProperty, then hands the
 * same bytes to the engine. The getters can leave out the image bytes when only the other settings
 * are needed, as UntrimmedPosition and InternalDataType do.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** BitmapObj ***********/
  internal sealed class BitmapObj : PtObj, IBitmapObj
  {
    internal lbxcore.IBitmapObj bitmap;

    public BitmapObj(lbxcore.IBitmapObj bitmapObj)
      : base(bitmapObj)
    {
      bitmap = bitmapObj;
    }

    /// <summary>Takes the image from the data, or else from the file, with its proportions; false if neither can be read.</summary>
    public bool Import(string fileName, MemoryStream data)
    {
      if (data == null && !File.Exists(fileName)) return false;
      var properties = GetBitmapProperty();
      properties.ImageName = Path.GetFileName(fileName);
      // ToArray copies the caller's bytes, so the stored image does not share the caller's stream.
      properties.ImageData = data != null ? new MemoryStream(data.ToArray()) : new MemoryStream(File.ReadAllBytes(fileName));
      SetBitmapProperty(properties);
      bitmap.Import(properties.ImageData.ToArray());
      return true;
    }

    public void SetBitmapProperty(BitmapProperty properties)
    {
      bitmap.Set("Bitmap", properties);
      Modified();
    }

    public BitmapProperty GetBitmapProperty() => GetBitmapProperty(true);

    public BitmapProperty GetBitmapProperty(bool isContainingImageData)
    {
      var properties = bitmap.Get<BitmapProperty>("Bitmap");
      if (!isContainingImageData) properties.ImageData = null;
      return properties;
    }

    /// <summary>Where the image lies before its trimming.</summary>
    public Rectangle UntrimmedPosition
    {
      get
      {
        var p = GetBitmapProperty(false);
        // With no trimming, or a trimming rectangle of zero width or height, the position stands
        // as it is. Otherwise it moves back by the trim's offset: Position (100, 50) with
        // TrimmingRect at (20, 10) gives (80, 40), and the size is unchanged.
        if (!p.IsTrimed || p.TrimmingRect.Width == 0 || p.TrimmingRect.Height == 0) return Position;
        return new Rectangle(Position.X - p.TrimmingRect.X, Position.Y - p.TrimmingRect.Y, Position.Width, Position.Height);
      }
    }

    public BitmapObjInternalDataType InternalDataType
    {
      get
      {
        var name = GetBitmapProperty(false).ImageName ?? "";
        // The stored file name's extension decides, ignoring case: "logo.EMF" gives EhMetaFile,
        // ".wmf" gives MetaFile, an empty or missing name gives UnKnown, and any other name gives
        // Bitmap.
        return name == "" ? BitmapObjInternalDataType.UnKnown : name.EndsWith(".emf", StringComparison.OrdinalIgnoreCase) ? BitmapObjInternalDataType.EhMetaFile : name.EndsWith(".wmf", StringComparison.OrdinalIgnoreCase) ? BitmapObjInternalDataType.MetaFile : BitmapObjInternalDataType.Bitmap;
      }
    }
  }
}
