/*
 * Pairs a symbol font name with an index in it, with a copying constructor, a value Equals and a
 * Dispose that has nothing to release.
 */
using System;
using System.Runtime.InteropServices;

#nullable enable
namespace LibLbx;

public class SymbolProperty : IDisposable
{
    /// <summary>
    /// other must not be null; the name string is shared, since strings are immutable.
    /// </summary>
    public SymbolProperty(SymbolProperty other)
    {
        fontName = other.fontName;
        index = other.index;
        GC.KeepAlive(this);
    }

    public SymbolProperty()
    {
        fontName = "";
        index = 0;
    }

#region Methods
    void ReleaseUnmanagedResources()
    {
    }
#endregion

#region Properties

    public String FontName
    {
        get { return fontName; }
        set
        {
            fontName = value;
        }
    }


    public int Index
    {
        get { return index; }
        set
        {
            index = value;
        }
    }
#endregion

    #region Operators

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Equals(SymbolProperty other)
    {
        // Both values must match. Names compare ordinally with ==, so case matters, and other must
        // not be null.
        if (fontName == other.fontName && index == other.index)
        {
            GC.KeepAlive(this);
            return true;
        }

        GC.KeepAlive(this);
        return false;
    }
    #endregion

    /// <summary>
    /// ReleaseUnmanagedResources is empty, so disposing changes no state.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
    {
        if (disposing)
        {
            ReleaseUnmanagedResources();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    String fontName;

    int index;
}
