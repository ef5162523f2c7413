/*
 * Describes the memory chip of QL2 media: SKU, colour type, ink and paper colours, shape, total
 * length and manufacturer, with Series fixed to QL2. Printer.GetMediaMemoryChipInfo fills one from
 * the loaded media, with black ink on white paper. Equals compares the chip values one by one and
 * returns at the first difference.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable enable
namespace LibLbx;

public class MediaMemoryChipInfoQl2
    : MediaMemoryChipInfo, IDisposable
{
#region Methods
    void ReleaseUnmanagedResources()
    {
    }
#endregion


#region Properties

    public override ProductSeries Series
    {
        get { return ProductSeries.QL2; }
    }

    public int SkuId
    {
        get { return skuId; }
        set
        {
            skuId = value;
        }
    }


    public MediaColorTypeQl2 ColorType
    {
        get { return colorType; }
        set
        {
            colorType = value;
        }
    }


    public ValueType[]? InkColors
    {
        get { return inkColors; }
        set
        {
            // The setter copies the array element by element, so later changes to the caller's
            // array do not reach this object; the getter hands out the stored array itself.
            this.inkColors = new ValueType[value.Length];
            {
                for (var i = 0; value.Length > i; i++)
                {
                    inkColors[i] = value[i];
                }
            }
            GC.KeepAlive(this);
        }
    }


    public System.Drawing.Color PaperColor
    {
        get { return paperColor; }
        set
        {
            paperColor = value;
        }
    }


    public MediaShapeTypeQl2 ShapeType
    {
        get { return shapeType; }
        set
        {
            shapeType = value;
        }
    }


    /// <summary>
    /// In millimetres. Printer converts the media's maximum length from 1/720 inch, e.g. 72000
    /// units gives 72000 × 25.4 / 720 = 2540 mm.
    /// </summary>
    public int MediaTotalLengthMM
    {
        get { return mediaTotalLengthMM; }
        set
        {
            mediaTotalLengthMM = value;
        }
    }


    public ManufacturerIdQl2 ManufacturerId
    {
        get { return manufacturerId; }
        set
        {
            manufacturerId = value;
        }
    }
#endregion

#region Operators

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Equals(MediaMemoryChipInfoQl2 other)
    {
        if (skuId != other.skuId)
        {
            GC.KeepAlive(this);
            return false;
        }

        if (colorType != other.colorType)
        {
            GC.KeepAlive(this);
            return false;
        }

        // A missing array counts as length -1, so null and an empty array differ. For example,
        // null against a two-colour array compares -1 with 2 and returns false.
        if ((inkColors?.Length ?? -1) != (other.inkColors?.Length ?? -1))
        {
            GC.KeepAlive(this);
            return false;
        }

        for (var i = 0; (inkColors?.Length ?? 0) > i; i++)
        {
            // The colours are boxed, so object.Equals compares them by value; == on the ValueType
            // elements would compare references.
            if (!object.Equals(inkColors[i], other.inkColors[i]))
            {
                return false;
            }
        }

        if (paperColor != other.paperColor)
        {
            GC.KeepAlive(this);
            return false;
        }

        if (shapeType != other.shapeType)
        {
            GC.KeepAlive(this);
            return false;
        }

        if (manufacturerId != other.manufacturerId)
        {
            GC.KeepAlive(this);
            return false;
        }

        return true;
    }
#endregion

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    int skuId;

    MediaColorTypeQl2 colorType;

    System.ValueType[] inkColors;

    System.Drawing.Color paperColor;

    MediaShapeTypeQl2 shapeType;

    int mediaTotalLengthMM;

    ManufacturerIdQl2 manufacturerId;
}
