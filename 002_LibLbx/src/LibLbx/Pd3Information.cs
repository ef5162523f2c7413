/*
 * Plain record of one Pd3 entry's descriptive and header values: name, size, update time, type,
 * key number, database name, header and code bytes, data index and attributes, checksum, version
 * and spec. It can be built empty, copied from another instance, and compared field by field with
 * Equals; Dispose releases nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable enable
namespace LibLbx;

public class Pd3Information : IDisposable
{

    /// <summary>
    /// A null source leaves every field at its default: null strings, zero numbers, type 0 and a
    /// null LastUpdated. This differs from the parameterless constructor.
    /// </summary>
    public Pd3Information(Pd3Information other)
    {
        if (other != null)
        {
            name = other.name;
            size = other.size;
            lastUpdated = other.lastUpdated;
            type = other.type;
            keyNo = other.keyNo;
            databaseName = other.databaseName;
            headerMark = other.headerMark;
            headerSize = other.headerSize;
            seriesCode = other.seriesCode;
            machineCode = other.machineCode;
            countryCode = other.countryCode;
            dataIndex = other.dataIndex;
            dataAttr = other.dataAttr;
            chkSum = other.chkSum;
            version = other.version;
            spec = other.spec;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Strings start empty rather than null, numbers start at zero and the type at System. The
    /// update time starts at DateTime.MinValue, boxed as a ValueType.
    /// </summary>
    public Pd3Information()
    {
        var string_empty = System.String.Empty;
        name = string_empty;
        size = 0;
        lastUpdated = System.DateTime.MinValue;
        type = Pd3Type.System;
        keyNo = 0;
        databaseName = string_empty;
        headerMark = 0;
        headerSize = 0;
        seriesCode = 0;
        machineCode = 0;
        countryCode = 0;
        dataIndex = 0;
        dataAttr = 0;
        chkSum = 0;
        version = string_empty;
        spec = string_empty;
    }

#region Methods
    void ReleaseUnmanagedResources()
    {
    }
#endregion

#region Properties

    public String Name
    {
        get { return name; }
        set
        {
            name = value;
        }
    }


    public int Size
    {
        get { return size; }
        set
        {
            size = value;
        }
    }


    /// <summary>
    /// Typed as ValueType, so it takes any boxed value. The constructors store a DateTime, and a
    /// setter given another type, such as an int, keeps it as it is.
    /// </summary>
    public ValueType LastUpdated
    {
        get { return lastUpdated; }
        set
        {
            lastUpdated = value;
        }
    }


    public Pd3Type Type
    {
        get { return type; }
        set
        {
            type = value;
        }
    }


    public int KeyNo
    {
        get { return keyNo; }
        set
        {
            keyNo = value;
        }
    }


    public String DatabaseName
    {
        get { return databaseName; }
        set
        {
            databaseName = value;
        }
    }


    /// <summary>
    /// The byte-sized header values range from 0 to 255, and the ushort ones below from 0 to 65535.
    /// </summary>
    public byte HeaderMark
    {
        get { return headerMark; }
        set
        {
            headerMark = value;
        }
    }


    public byte HeaderSize
    {
        get { return headerSize; }
        set
        {
            headerSize = value;
        }
    }



    public byte SeriesCode
    {
        get { return seriesCode; }
        set
        {
            seriesCode = value;
        }
    }

    public byte MachineCode
    {
        get { return machineCode; }
        set
        {
            machineCode = value;
        }
    }

    public byte CountryCode
    {
        get { return countryCode; }
        set
        {
            countryCode = value;
        }
    }

    public ushort DataIndex
    {
        get { return dataIndex; }
        set
        {
            dataIndex = value;
        }
    }

    public ushort DataAttr
    {
        get { return dataAttr; }
        set
        {
            dataAttr = value;
        }
    }


    public ushort ChkSum
    {
        get { return chkSum; }
        set
        {
            chkSum = value;
        }
    }


    public String Version
    {
        get { return version; }
        set
        {
            version = value;
        }
    }


    public String Spec
    {
        get { return spec; }
        set
        {
            spec = value;
        }
    }
#endregion

    #region Operators

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Equals(Pd3Information other)
    {
        // A null other is reported as unequal and does not throw.
        if (other == null)
        {
            return false;
        }
        // LastUpdated goes through object.Equals, which compares the boxed values, so two equal
        // DateTime values in different boxes match while a DateTime and an int never do. Strings
        // compare by value with ==.
        if (name == other.name && size == other.size && object.Equals(lastUpdated, other.lastUpdated) && type == other.type && keyNo == other.keyNo && databaseName == other.databaseName && headerMark == other.headerMark && headerSize == other.headerSize && seriesCode == other.seriesCode && machineCode == other.machineCode && countryCode == other.countryCode && dataIndex == other.dataIndex && dataAttr == other.dataAttr && chkSum == other.chkSum && version == other.version && spec == other.spec)
         {
            GC.KeepAlive(this);
            return true;
        }
        
        GC.KeepAlive(this);
        return false;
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

    String name;

    int size;

    System.ValueType lastUpdated;

    Pd3Type type;

    int keyNo;

    /// <summary>
    /// Declared nullable, the only string field so marked, though the parameterless constructor
    /// sets it empty.
    /// </summary>
    string? databaseName;

    byte headerMark;

    byte headerSize;

    byte seriesCode;

    byte machineCode;

    byte countryCode;

    ushort dataIndex;

    ushort dataAttr;

    ushort chkSum;

    String version;

    String spec;
}
