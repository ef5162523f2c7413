using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

#nullable enable
namespace LibLbx;

/// <summary>
/// Internal wrapper around the engine's printer: settings, status and printing go to it.
/// </summary>
internal class Printer : IPrinter, IDisposable
{
    internal printsdk.IPrinter printer;

    public Printer(printsdk.IPrinter printer)
    {
        this.printer = printer;
        printerInfo = new PrinterInfo { Name = printer.Info.Name, Model = printer.Info.Model, Port = printer.Info.Port };
        isMulticolorMediaSupported = printer.Model?.Multicolor == true;
    }

#region Methods
    void ReleaseUnmanagedResources()
    {
    }

    /// <summary>
    /// The settings the engine records with a job.
    /// </summary>
    internal static string Record(object settings)
    {
        return System.Text.Json.JsonSerializer.Serialize(settings, lbxcore.Json.Options);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetPrintSettings(PrintSettings settings)
    {
        printSettings = new PrintSettings(settings);
        return true;
    }

    /// <summary>
    /// The engine shows no driver dialog: the settings are taken as given.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetPrintSettingsWithUI(ref PrintSettings settings)
    {
        return SetPrintSettings(settings);
    }

    public virtual PrintSettings GetPrintSettings()
    {
        return new PrintSettings(printSettings ?? GetDefaultPrintSettings());
    }

    /// <summary>
    /// The loaded media, the model's first resolution and its cut options, one copy.
    /// </summary>
    public virtual PrintSettings GetDefaultPrintSettings()
    {
        var resolution = printer.Model?.Resolutions.FirstOrDefault() ?? new System.Drawing.Size(180, 180);
        var settings = new PrintSettings
        {
            PrinterName = printer.Info.Name,
            ModelName = printer.Info.Model,
            PaperId = (short)printer.Info.MediaId,
            Copies = 1,
            XResolution = (uint)resolution.Width,
            YResolution = (uint)resolution.Height,
            IsPortrait = true,
        };
        var available = ModelInfoContainer.Get(printer.Info.Model)?.AvailableCutOption;
        settings.CutOption.CanAutoCut = available?.CanAutoCut == true;
        settings.CutOption.CanCutAtEnd = available?.CanCutAtEnd == true;
        return settings;
    }

    public virtual PrintResult Print(byte[] stream, PrintSettings settings)
    {
        int jobId = printer.Print(new[] { stream }, (int)settings.Copies, Record(settings), null, out bool canceled);
        return new PrintResult { Code = canceled ? PrintResult.ErrorCode.Canceled : PrintResult.ErrorCode.NoError, JobId = jobId };
    }

    /// <summary>
    /// Fills in the loaded media, widths and lengths in millimetres; false while the printer is offline.
    /// A QL or QL2 printer (the model id's low byte 52 or 68) gives its paper type as 10 (continuous)
    /// or 11 (die-cut), as 005 looks its media up.
    /// The remaining ratio counts down from 255 (empty) in half-percent steps of the roll (55: full).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool GetStatus(Status status)
    {
        var media = printer.Media;
        if (!printer.Info.Online || media == null) return false;
        status.PaperWidth = (int)Math.Round(media.Width * 25.4 / 720);
        status.PaperLength = (int)Math.Round(media.Length * 25.4 / 720);
        bool ql = (printer.Model?.Id & 0xFF) is 52 or 68; // QL, QL2
        if (ql)
            status.PaperType = (PaperType)(media.Length == 0 ? 10 : 11); // continuous, die-cut
        else
            status.PaperType = Enum.TryParse<PaperType>(media.Type, out var type) ? type : PaperType.NoType;
        status.PaperRemainingRatio = 255 - (int)Math.Round(200.0 * printer.Remaining / media.MaxLength);
        status.PaperColorId = 0;
        status.InkColorId = 0;
        status.InkColorNum = 1;
        return true;
    }

    public virtual PrintResult EndPrint()
    {
        int jobId = printer.EndPrint((int)(printSettings?.Copies ?? 1), out bool canceled);
        return new PrintResult { Code = canceled ? PrintResult.ErrorCode.UnknownError : PrintResult.ErrorCode.NoError, JobId = jobId };
    }

    public virtual byte[] GetFirmwareInformationString()
    {
        return Encoding.ASCII.GetBytes(printer.Info.Firmware ?? "");
    }

    /// <summary>
    /// Printers of the QL2 series start in a lite mode and can be switched to the editor's mode,
    /// which the printer keeps.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsAvailableSwitchToEditorModeCommand()
    {
        return printer.Model?.Series == nameof(ProductSeries.QL2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsEditorLiteMode()
    {
        return IsAvailableSwitchToEditorModeCommand() && !printer.Info.EditorMode;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SwitchToEditorMode([MarshalAs(UnmanagedType.U1)] bool isWaitOnline)
    {
        if (!IsAvailableSwitchToEditorModeCommand() || !printer.Info.Online) return false;
        printer.Info.EditorMode = true;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsAvailableTransfer()
    {
        return printer.Model?.TransferKeys > 0;
    }

    /// <summary>
    /// The printer is still among the engine's printers, online or not: a label is designed for it either way.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsAvailableNow()
    {
        return printsdk.Catalogue.FindPrinter(printer.Info.Name) != null;
    }

    /// <summary>
    /// Only QL2 media carry a memory chip; it tells the loaded media's size and colours (the
    /// catalogue's media are black on white).
    /// </summary>
    public virtual GetMemoryChipInfoResult GetMediaMemoryChipInfo(ref MediaMemoryChipInfo mediaMemoryChipInfo)
    {
        if (!HasMediaMemoryChip || printer.Media == null) return GetMemoryChipInfoResult.NoMediaMemory;
        if (!printer.Info.Online) return GetMemoryChipInfoResult.CommunicationError;
        mediaMemoryChipInfo = new MediaMemoryChipInfoQl2 { SkuId = printer.Media.Id, MediaTotalLengthMM = (int)Math.Round(printer.Media.MaxLength * 25.4 / 720), InkColors = new ValueType[] { System.Drawing.Color.Black }, PaperColor = System.Drawing.Color.White };
        return GetMemoryChipInfoResult.Success;
    }

    public virtual bool HasMediaMemoryChip
    {
        get { return printer.Model?.Series == nameof(ProductSeries.QL2); }
    }
#endregion

#region Properties

    public virtual PrinterInfo PrinterInfo
    {
        get { return printerInfo; }
    }

    /// <summary>
    /// The engine reports whether the printer is online.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool UpdateStatus()
    {
        return printer.Info.Online;
    }

    public virtual int StartPrint(PrintSettings settings)
    {
        printSettings = new PrintSettings(settings);
        return printer.StartPrint(Record(settings));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool PageImageStream(byte[] stream, PrintSettings settings)
    {
        return printer.AddPage(stream);
    }

    public virtual bool IsMulticolorMediaSupported
    {
        get { return isMulticolorMediaSupported; }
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

    PrinterInfo printerInfo;

    bool isMulticolorMediaSupported;

    PrintSettings? printSettings;
}
