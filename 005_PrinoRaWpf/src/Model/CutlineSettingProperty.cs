/*
 * Edits cutline settings on a preview copy of a document and then writes them back to the
 * original. InitializeProperties must run first: it takes or creates a preview handler, then loads
 * the cutline bounds, existing free cutlines, a default free-cutline position and the
 * regular-interval setting into reactive properties. AddCutline and RemoveFreeCutline change only
 * the preview and the sorted item list. ApplyToOriginal clears the original's cutlines, copies the
 * regular interval and the preview's free cutlines under an undo point, then stores the interval
 * as the latest setting. Values move between display units (mm or inch) and LpValues through
 * ToDisplayValue and ToLpValue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using LibLbx;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Services;
using Prism.Mvvm;
using Reactive.Bindings;
using System.Reactive.Disposables;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

public class CutlineSettingProperty : BindableBase, IDisposable
{
    /// <summary>
    /// This is set once in the constructor, so every conversion in this object uses the same unit.
    /// </summary>
    public DisplayUnit Unit { get; } = DisplayUnit.Mm;

    /// <summary>
    /// A read-only view of _cutlineItems. It is kept in ascending LpValue order by GetCutlines and
    /// AddCutlineItemSorted.
    /// </summary>
    public ReadOnlyReactiveCollection<CutlineItem> CutlineItems { get; }

    public ReactiveProperty<bool> EnableRegularCutline { get; }
    /// <summary>
    /// This is in display units; ApplyToOriginal converts it to an LpValue.
    /// </summary>
    public ReactiveProperty<double> RegularCutlineDisplayValueInterval { get; }

    public ReadOnlyReactiveProperty<double> DefaultFreeCutlineDisplayValue { get; }

    public ReadOnlyReactiveProperty<double> CutlineMaxDisplayValue { get; }
    public ReadOnlyReactiveProperty<double> CutlineMinDisplayValue { get; }

    private readonly CompositeDisposable _disposables = [];
    private readonly IDirectoryPathService _directoryPathService;
    private readonly IApplicationInfoService _applicationInfoService;

    /// <summary>
    /// The original document is changed only by ApplyToOriginal; all editing goes through the
    /// preview handler.
    /// </summary>
    private ILbxObjectHandler? _originalLbxObjectHandler;
    private ILbxObjectHandler? _previewLbxObjectHandler;
    /// <summary>
    /// True means this object built the preview handler and so must dispose it. A handler supplied
    /// by the caller is left for the caller to dispose.
    /// </summary>
    private bool _isPreviewLbxCreated;
    private IUndoManager? _undoManager;

    private readonly ReactiveCollection<CutlineItem> _cutlineItems;

    private readonly ReactiveProperty<double> _defaultFreeCutlineDisplayValue;

    private readonly ReactiveProperty<double> _cutlineMaxDisplayValue;
    private readonly ReactiveProperty<double> _cutlineMinDisplayValue;
    /// <summary>
    /// LpValue bounds used by ClampLpValueWithinBounds, alongside the display-value bounds above.
    /// </summary>
    private int _cutlineMaxLpValue;
    private int _cutlineMinLpValue;

    public CutlineSettingProperty(
        IDirectoryPathService directoryPathService,
        IApplicationInfoService applicationInfoService,
        DisplayUnit unit
    )
    {
        Unit = unit;
        _directoryPathService = directoryPathService;
        _applicationInfoService = applicationInfoService;

        // Each reactive object is registered in _disposables so that Dispose releases them
        // together.
        _cutlineItems = new ReactiveCollection<CutlineItem>().AddTo(_disposables);
        CutlineItems = _cutlineItems.ToReadOnlyReactiveCollection().AddTo(_disposables);

        EnableRegularCutline = new ReactiveProperty<bool>().AddTo(_disposables);
        RegularCutlineDisplayValueInterval = new ReactiveProperty<double>().AddTo(_disposables);

        _defaultFreeCutlineDisplayValue = new ReactiveProperty<double>().AddTo(_disposables);
        DefaultFreeCutlineDisplayValue = _defaultFreeCutlineDisplayValue
            .ToReadOnlyReactiveProperty()
            .AddTo(_disposables);

        _cutlineMaxDisplayValue = new ReactiveProperty<double>().AddTo(_disposables);
        _cutlineMinDisplayValue = new ReactiveProperty<double>().AddTo(_disposables);
        CutlineMaxDisplayValue = _cutlineMaxDisplayValue
            .ToReadOnlyReactiveProperty()
            .AddTo(_disposables);
        CutlineMinDisplayValue = _cutlineMinDisplayValue
            .ToReadOnlyReactiveProperty()
            .AddTo(_disposables);
    }

    public void InitializeProperties(
        ILbxObjectHandler lbxObjectHandler,
        IUndoManager undoManager,
        ILbxObjectHandler? previewLbxObjectHandler = null
    )
    {
        // A preview this object created earlier is disposed before it is replaced, so calling this
        // again does not leave it open.
        if (_isPreviewLbxCreated)
            _previewLbxObjectHandler?.Dispose();

        _originalLbxObjectHandler = lbxObjectHandler;
        _undoManager = undoManager;

        var lbx = lbxObjectHandler.Lbx;
        if (previewLbxObjectHandler is not null)
        {
            _previewLbxObjectHandler = previewLbxObjectHandler;
            _isPreviewLbxCreated = false;
        }
        else
        {
            // This returns null if the save fails or the printer lists no resolution. The Get*
            // helpers then fall back to zero or empty values.
            _previewLbxObjectHandler = CreateLbxObjectHandlerForPreview(lbx);
            _isPreviewLbxCreated = true;
        }

        (
            var cutlineMinDisplayValue,
            var cutlineMaxDisplayValue,
            var cutlineMinLpValue,
            var cutlineMaxLpValue
        ) = GetCutlineMinMax();
        // The bounds must be stored before the clamps below, which read them.
        _cutlineMinDisplayValue.Value = cutlineMinDisplayValue;
        _cutlineMaxDisplayValue.Value = cutlineMaxDisplayValue;
        _cutlineMinLpValue = cutlineMinLpValue;
        _cutlineMaxLpValue = cutlineMaxLpValue;

        var cutlines = GetCutlines();
        // Replaces any existing items, so calling this a second time shows only the new cutlines.
        _cutlineItems.Clear();
        _cutlineItems.AddRange(cutlines);

        var freeCutlineDisplayValue = GetDefaultFreeCutlineDisplayValue();
        // For example, a computed default of 40 with bounds 4 to 30 becomes 30.
        _defaultFreeCutlineDisplayValue.Value = Math.Clamp(
            freeCutlineDisplayValue,
            _cutlineMinDisplayValue.Value,
            _cutlineMaxDisplayValue.Value
        );

        (bool enableRegularCutline, double regularCutlineDisplayValueInterval) =
            GetRegularCutlineSettings();
        var clampedRegularCutlineDisplayValueInterval = regularCutlineDisplayValueInterval;
        // The interval is clamped only when it came from saved settings or the built-in default.
        // An interval read from a document that already has a regular cutline is kept as is.
        if (enableRegularCutline == false)
        {
            clampedRegularCutlineDisplayValueInterval = Math.Clamp(
                regularCutlineDisplayValueInterval,
                cutlineMinDisplayValue,
                cutlineMaxDisplayValue
            );
        }
        EnableRegularCutline.Value = enableRegularCutline;
        RegularCutlineDisplayValueInterval.Value = clampedRegularCutlineDisplayValueInterval;
    }

    public bool ApplyToOriginal()
    {
        if (_originalLbxObjectHandler == null)
            return false;

        // The undo point is created before the original is cleared. It is deleted if any free
        // cutline fails to add, and resolved once all are added.
        _undoManager?.CreatePotentialUndoPoint();

        _originalLbxObjectHandler.ClearCutlines();

        var regularCutlineInterval = ClampLpValueWithinBounds(RegularCutlineDisplayValueInterval.Value);
        // Writing 0 turns the regular cutline off; GetRegularCutlineSettings reads 0 back the same
        // way.
        var regularCutlineIntervalForApply = EnableRegularCutline.Value ? regularCutlineInterval : 0;
        _originalLbxObjectHandler.SetRegularCutline(regularCutlineIntervalForApply);

        // This reads from the preview, so the cutlines copied here are the ones shaped by
        // AddCutline and RemoveFreeCutline.
        foreach (var cutline in GetCutlines())
        {
            var success = _originalLbxObjectHandler.AddFreeCutline(cutline.LpValue);
            if (!success)
            {
                _undoManager?.DeletePotentialUndoPoint();
                return false;
            }
        }

        _undoManager?.ResolvePotentialUndoPoint();

        // 正常に反映出来たら、設定値を保存
        var latestSettings = new LatestCutlineSettings
        {
            LpRegularCutlineInterval = ToLpValue(RegularCutlineDisplayValueInterval.Value),
        };
        // The interval is saved unclamped and even when the regular cutline is off.
        // GetRegularCutlineSettings later offers it when a document has no regular cutline.
        _applicationInfoService.UpdateLatestCutlineSettings(latestSettings);

        return true;
    }

    public bool AddCutline(double displayValue)
    {
        if (_previewLbxObjectHandler is null)
            return false;

        // The LpValue is clamped only when the display value lies within the display bounds. The
        // shown value is rounded to 1 decimal for mm or 2 for inch; for example, 12.37 mm is shown
        // as 12.4.
        var newValue = ClampLpValueWithinBounds(displayValue);
        var decimals = Unit == DisplayUnit.Mm ? 1 : 2;
        var roundedValue = Math.Round(displayValue, decimals);
        var item = new CutlineItem(newValue, roundedValue, Unit);

        // The preview is updated first, and the list changes only on success, so the list and the
        // preview stay in step.
        var success = _previewLbxObjectHandler.AddFreeCutline(item.LpValue);
        if (!success)
        {
            return false;
        }

        AddCutlineItemSorted(item);
        return true;
    }

    private void AddCutlineItemSorted(CutlineItem item)
    {
        var index = 0;
        // This finds the first item whose LpValue is not smaller than the new one, so equal values
        // go in front. For example, inserting 150 into [100, 200] puts it at index 1.
        while (index < _cutlineItems.Count && _cutlineItems[index].LpValue < item.LpValue)
        {
            index++;
        }
        _cutlineItems.Insert(index, item);
    }

    public bool RemoveFreeCutline(CutlineItem cutlineItem)
    {
        if (_previewLbxObjectHandler is null)
            return false;

        // The preview removes the cutline by its LpValue.
        var success = _previewLbxObjectHandler.RemoveFreeCutline(cutlineItem.LpValue);
        if (!success)
        {
            return false;
        }

        // CutlineItem does not override Equals, so this removes the very instance that was passed
        // in.
        _cutlineItems.Remove(cutlineItem);
        return true;
    }

    private List<CutlineItem> GetCutlines()
    {
        if (_previewLbxObjectHandler is null)
            return [];

        // The values are sorted ascending here, which keeps the list ordered from the start.
        var cutlines = _previewLbxObjectHandler
            .GetFreeCutlines(false)
            .Order()
            .Select(lpValue =>
            {
                var displayValue = ToDisplayValue(lpValue);
                return new CutlineItem(lpValue, displayValue, Unit);
            })
            .ToList();
        return cutlines;
    }

    private (bool EnableRegularCutline, double RegularCutline) GetRegularCutlineSettings()
    {
        if (_previewLbxObjectHandler is null)
            return (false, 0);

        // A nonzero interval in the document means the regular cutline is on. If it is zero, the
        // saved setting is offered with the cutline off, and failing that the 720 LpValue default
        // is used, rounded by unit.
        var regularCutlineInterval = _previewLbxObjectHandler.GetRegularCutlineInterval();
        if (regularCutlineInterval != 0)
        {
            var dispValue = ToDisplayValue(regularCutlineInterval);
            return (true, dispValue);
        }

        var latestSettings = _applicationInfoService.GetLatestCutlineSettings();
        if (latestSettings is not null && latestSettings.LpRegularCutlineInterval != 0)
        {
            var dispValue = ToDisplayValue(latestSettings.LpRegularCutlineInterval);
            return (false, dispValue);
        }

        const int DefaultRegularCutline = 720;
        var defaultCutlineIntervalDispValue = ToDisplayValue(DefaultRegularCutline);
        var roundedDefaultCutlineIntervalDispValue = RoundValueByUnit(
            defaultCutlineIntervalDispValue
        );
        return (false, roundedDefaultCutlineIntervalDispValue);
    }

    private (
        double CutlineMinDisplayValue,
        double CutlineMaxDisplayValue,
        int CutlineMinLpValue,
        int CutlineMaxLpValue
    ) GetCutlineMinMax()
    {
        if (_previewLbxObjectHandler is null)
            return (0, 0, 0, 0);

        (var cutlineMin, var cutlineMax) = _previewLbxObjectHandler.GetCutlineMinMax();
        var cutlineMinDisp = ToDisplayValue(cutlineMin);
        var cutlineMaxDisp = ToDisplayValue(cutlineMax);
        // The maximum is raised to the minimum if it is lower, so the Math.Clamp calls in
        // InitializeProperties never get min greater than max, which would throw. The LpValue
        // bounds are not adjusted.
        cutlineMaxDisp = Math.Max(cutlineMinDisp, cutlineMaxDisp);
        return (cutlineMinDisp, cutlineMaxDisp, cutlineMin, cutlineMax);
    }

    private double GetDefaultFreeCutlineDisplayValue()
    {
        if (_previewLbxObjectHandler is null)
            return 0;

        var layoutSheet = _previewLbxObjectHandler.Lbx.GetLayoutSheet();
        var isPortrait = layoutSheet.IsPortrait;
        var sheetClientRect = default(System.Drawing.Rectangle);
        _previewLbxObjectHandler.Lbx.GetSheetRect(ref sheetClientRect, true);
        // Half of the sheet client rectangle is taken along the sheet's long direction: its height
        // when portrait, its width otherwise.
        var halfWidth = isPortrait ? sheetClientRect.Height / 2 : sheetClientRect.Width / 2;
        var halfWidthDispValue = ToDisplayValue(halfWidth);

        var width = isPortrait ? layoutSheet.SheetRect.Width : layoutSheet.SheetRect.Height;
        var widthDispValue = ToDisplayValue(width);
        // The default is the smaller of three times the other dimension and that half length. For
        // example, 12 and 20 give min(36, 20) = 20.
        var defaultFreeCutlineValue = Math.Min(widthDispValue * 3, halfWidthDispValue);
        return defaultFreeCutlineValue;
    }

    /// <summary>
    /// 新規にファイル保存してプレビュー用LbxObjectHandlerを作成し返す。作成失敗したらnullを返す。
    /// </summary>
    private ILbxObjectHandler? CreateLbxObjectHandlerForPreview(ILbx lbx)
    {
        var sharedTempDir = _directoryPathService.GetSharedTempDirPath(SharedDirType.CutlinePreview);
        // The file name comes from the current time down to milliseconds, inside the shared
        // cutline-preview temp directory.
        var fileName = $"cp-{DateTime.Now:yyyyMMddhhmmssfff}.lbx";
        var sharedTempFile = Path.Combine(sharedTempDir, fileName);
        // The preview is reloaded from the saved file, so edits to it never reach the original
        // document.
        if (!lbx.Save(sharedTempFile))
        {
            return null;
        }

        var previewLbx = LbxFactory.CreateFromPath(sharedTempFile);

        var printerResolutionArray = lbx.GetCurrentPrinterResolutionList();
        if (printerResolutionArray.Count() == 0)
        {
            return null;
        }

        // A resolution with equal width and height is preferred; otherwise the first listed is
        // used.
        var printerResolution = printerResolutionArray.FirstOrDefault(x => x.Width == x.Height);
        if (printerResolution == default)
        {
            printerResolution = printerResolutionArray.First();
        }
        previewLbx.GetLayoutSheet().PrinterResolution = printerResolution;

        var ptCanvas = PtCanvasFactory.Create("", "", "");
        // The preview gets its own new undo manager and services, separate from the original's
        // undo history.
        var undoManager = new UndoManager(previewLbx);
        var clipboardService = new ClipboardService();
        var heavyProcessService = new HeavyProcessService();

        var previewLbxObjectHandler = LbxObjectHandlerFactory.Create(
            previewLbx,
            ptCanvas,
            undoManager,
            clipboardService,
            heavyProcessService
        );
        return previewLbxObjectHandler;
    }

    /// <summary>
    /// The display value is converted first, and the result is clamped to the LpValue bounds only
    /// when the input lies inside the display bounds. This keeps rounding in the conversion from
    /// pushing an in-range value past the bounds; values outside the display range pass through
    /// unclamped.
    /// </summary>
    private int ClampLpValueWithinBounds(double displayValue)
    {
        var lpValue = ToLpValue(displayValue);
        if (
            CutlineMinDisplayValue.Value <= displayValue
            && displayValue <= CutlineMaxDisplayValue.Value
        )
        {
            lpValue = Math.Clamp(lpValue, _cutlineMinLpValue, _cutlineMaxLpValue);
        }
        return lpValue;
    }

    private double ToDisplayValue(int lpValue)
    {
        return Unit == DisplayUnit.Mm
            ? UnitConverter.GetRoundMmValueForDisplay(lpValue)
            : UnitConverter.GetRoundInchValueForDisplay(lpValue);
    }

    private int ToLpValue(double displayValue)
    {
        return Unit == DisplayUnit.Mm
            ? UnitConverter.MmValueForLbxLibFromDisplayValue(displayValue)
            : UnitConverter.InchValueForLbxLibFromDisplayValue(displayValue);
    }

    private double RoundValueByUnit(double value)
    {
        // This gives whole mm or tenths of an inch, coarser than the 1 or 2 decimals AddCutline
        // shows.
        var digit = Unit == DisplayUnit.Mm ? 0 : 1;
        return Math.Round(value, digit);
    }

    public void Dispose()
    {
        // The reactive properties are released first; the preview handler is disposed only if this
        // object created it.
        _disposables.Dispose();
        if (_isPreviewLbxCreated)
            _previewLbxObjectHandler?.Dispose();
    }
}
