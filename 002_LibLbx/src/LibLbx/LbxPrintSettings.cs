/*
 * Holds the options for printing a label, changed through properties, with a copying constructor
 * and a field-by-field Equals. Printing.Print reads them: TargetSheet picks the current sheet or
 * every sheet, NumberingCount and Copies are raised to at least 1 there, and a Range cut page mode
 * keeps the cutline pieces from StartCutPageIndex to EndCutPageIndex inclusive. The class holds
 * nothing unmanaged, so Dispose leaves its state as it was.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable enable
namespace LibLbx;

public class LbxPrintSettings : IDisposable
{
    /// <summary>
    /// Copies every field from other, which must not be null. The cut option gets its own
    /// CutOption, so changing one object's cut option leaves the other's alone; strings and enums
    /// are shared as immutable values.
    /// </summary>
    public LbxPrintSettings(LbxPrintSettings other)
    {
        targetSheet = other.targetSheet;
        canResetNumberingAfterPrinting = other.canResetNumberingAfterPrinting;
        canResetNumberingByRecord = other.canResetNumberingByRecord;
        numberingCount = other.numberingCount;
        density = other.density;
        halftone = other.halftone;
        copies = other.copies;
        cutOption = new CutOption(other.cutOption);
        jobName = other.jobName;
        isPrintQualityPriority = other.isPrintQualityPriority;
        cutPageMode = other.cutPageMode;
        startCutPageIndex = other.startCutPageIndex;
        endCutPageIndex = other.endCutPageIndex;
        outputFilePath = other.outputFilePath;
        GC.KeepAlive(this);
    }

    public LbxPrintSettings()
    {
        // Defaults: print the current sheet, one numbering stamp and one copy, print all cut
        // pages, reset numbering both per record and after printing, and leave the job name and
        // output path empty.
        targetSheet = LbxPrintTargetSheet.Current;
        canResetNumberingAfterPrinting = true;
        canResetNumberingByRecord = true;
        numberingCount = 1;
        density = false;
        halftone = Halftone.ErrorDiffusion;
        copies = 1;
        cutOption = new CutOption();
        jobName = "";
        isPrintQualityPriority = false;
        cutPageMode = LbxPrintCutPageMode.All;
        startCutPageIndex = 0;
        endCutPageIndex = 0;
        outputFilePath = "";
    }

    private void ReleaseUnmanagedResources()
    {
    }

    public LbxPrintTargetSheet TargetSheet
    {
        get { return targetSheet; }
        set
        {
            targetSheet = value;
        }
    }

    public bool CanResetNumberingAfterPrinting
    {
        get { return canResetNumberingAfterPrinting; }
        set
        {
            canResetNumberingAfterPrinting = value;
        }
    }

    public bool CanResetNumberingByRecord
    {
        get { return canResetNumberingByRecord; }
        set
        {
            canResetNumberingByRecord = value;
        }
    }

    public Int32 NumberingCount
    {
        get { return numberingCount; }
        set
        {
            numberingCount = value;
        }
    }

    public bool Density
    {
        get { return density; }
        set
        {
            density = value;
        }
    }

    public Halftone Halftone
    {
        get { return halftone; }
        set
        {
            halftone = value;
        }
    }

    public UInt32 Copies
    {
        get { return copies; }
        set
        {
            copies = value;
        }
    }

    /// <summary>
    /// Get-only: callers change the cut option by setting members of the returned object, which
    /// this instance owns.
    /// </summary>
    public CutOption CutOption
    {
        get { return cutOption; }
    }

    public String JobName
    {
        get { return jobName; }
        set
        {
            jobName = value;
        }
    }

    public bool IsPrintQualityPriority
    {
        get { return isPrintQualityPriority; }
        set
        {
            isPrintQualityPriority = value;
        }
    }

    public LbxPrintCutPageMode CutPageMode
    {
        get { return cutPageMode; }
        set
        {
            cutPageMode = value;
        }
    }

    /// <summary>
    /// Zero-based, and used only when CutPageMode is Range. With start 1 and end 2, Printing.Print
    /// takes Skip(1).Take(2), the second and third pieces. An end below the start gives a negative
    /// Take count, which yields no pieces.
    /// </summary>
    public Int32 StartCutPageIndex
    {
        get { return startCutPageIndex; }
        set
        {
            startCutPageIndex = value;
        }
    }

    public Int32 EndCutPageIndex
    {
        get { return endCutPageIndex; }
        set
        {
            endCutPageIndex = value;
        }
    }

    public String OutputFilePath
    {
        get { return outputFilePath; }
        set
        {
            outputFilePath = value;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Equals(LbxPrintSettings other)
    {
        // All fourteen fields must match. Strings compare by value with ==, and the cut option
        // uses its own Equals; other must not be null.
        if (this.targetSheet == other.targetSheet && this.canResetNumberingAfterPrinting == other.canResetNumberingAfterPrinting && this.canResetNumberingByRecord == other.canResetNumberingByRecord && this.numberingCount == other.numberingCount && this.density == other.density && this.halftone == other.halftone && this.copies == other.copies && this.cutOption.Equals(other.cutOption) && this.jobName == other.jobName && this.isPrintQualityPriority == other.isPrintQualityPriority && this.cutPageMode == other.cutPageMode && this.startCutPageIndex == other.startCutPageIndex && this.endCutPageIndex == other.endCutPageIndex && this.outputFilePath == other.outputFilePath)
        {
            GC.KeepAlive(this);
            return true;
        }
        GC.KeepAlive(this);
        return false;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
    {
    }

    /// <summary>
    /// Dispose(bool) does nothing here, so this only suppresses finalization, and the object stays
    /// usable afterwards.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    LbxPrintTargetSheet targetSheet;

    bool canResetNumberingAfterPrinting;

    bool canResetNumberingByRecord;

    int numberingCount;

    bool density;

    Halftone halftone;

    UInt32 copies;

    CutOption cutOption;

    String jobName;

    bool isPrintQualityPriority;

    LbxPrintCutPageMode cutPageMode;

    int startCutPageIndex;

    int endCutPageIndex;

    String outputFilePath;
}
