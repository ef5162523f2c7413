/*
 * Picks the name of the icon template that shows a cut setting. The constructor classifies a
 * device's available cut options into one pattern, once, by matching exact combinations of
 * capability flags. GetCutImageResourceName then dispatches on that stored pattern to a
 * per-pattern method, which maps the flags of the current setting to a template name. Two patterns
 * always give the special icon, whatever the setting. An unmatched device gives null for every
 * setting.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model;

public class CutImageProvider
{
    /// <summary>
    /// This is fixed at construction, so a new provider is needed if the available cut options
    /// change.
    /// </summary>
    private readonly CutOptionPattern _cutOptionPattern;

    public CutImageProvider(CutOption availableCutOption)
    {
        _cutOptionPattern = GetCutOptionPattern(availableCutOption);
    }

    /// <summary>
    /// This returns null only when the constructor classified the device as Unknown.
    /// </summary>
    public string? GetCutImageResourceName(CutOption cutOptionSetting)
    {
        return _cutOptionPattern switch
        {
            CutOptionPattern.PT_A => GetCutImageResourceNamePT_A(cutOptionSetting),
            CutOptionPattern.PT_C => GetCutImageResourceNamePT_C(cutOptionSetting),
            CutOptionPattern.PT_D => GetCutImageResourceNamePT_D(cutOptionSetting),
            CutOptionPattern.PT_G => GetCutImageResourceNamePT_G(cutOptionSetting),
            CutOptionPattern.PT_H => GetCutImageResourceNamePT_H(cutOptionSetting),
            CutOptionPattern.TD_A => "CutSpecialIconTemplate",
            CutOptionPattern.QL_A => "CutSpecialIconTemplate",
            CutOptionPattern.QL_B => GetCutImageResourceNameQL_B(cutOptionSetting),
            _ => null,
        };
    }

    /// <summary>
    /// The checks run in order and the first one whose flags all match wins; if none match, the
    /// result is Unknown. Each check demands a given value for every flag it lists, and a flag it
    /// omits may hold either value. For example, AutoCut, HalfCut, ChainPrint, FlipHorizontal and
    /// NotCutForSpecialTape all true, with PrintCutMark and PauseToCut false, fails the first check
    /// on HalfCut and matches PT_C. Only the last two checks look at CanCutAtEnd.
    /// </summary>
    private CutOptionPattern GetCutOptionPattern(CutOption availableCutOption)
    {
        if (
            availableCutOption.CanAutoCut
            && !availableCutOption.CanHalfCut
            && !availableCutOption.CanPauseToCut
            && !availableCutOption.CanPrintCutMark
            && availableCutOption.CanChainPrint
            && availableCutOption.CanFlipHorizontal
            && availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.PT_A;
        }

        if (
            availableCutOption.CanAutoCut
            && availableCutOption.CanHalfCut
            && !availableCutOption.CanPrintCutMark
            && !availableCutOption.CanPauseToCut
            && availableCutOption.CanChainPrint
            && availableCutOption.CanFlipHorizontal
            && availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.PT_C;
        }

        if (
            !availableCutOption.CanAutoCut
            && !availableCutOption.CanHalfCut
            && availableCutOption.CanPrintCutMark
            && !availableCutOption.CanPauseToCut
            && availableCutOption.CanChainPrint
            && availableCutOption.CanFlipHorizontal
            && !availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.PT_D;
        }

        if (
            availableCutOption.CanAutoCut
            && !availableCutOption.CanHalfCut
            && !availableCutOption.CanPrintCutMark
            && !availableCutOption.CanPauseToCut
            && !availableCutOption.CanChainPrint
            && !availableCutOption.CanFlipHorizontal
            && !availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.PT_G;
        }

        if (
            !availableCutOption.CanAutoCut
            && !availableCutOption.CanHalfCut
            && !availableCutOption.CanPrintCutMark
            && availableCutOption.CanPauseToCut
            && availableCutOption.CanChainPrint
            && availableCutOption.CanFlipHorizontal
            && availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.PT_H;
        }

        if (
            !availableCutOption.CanAutoCut
            && !availableCutOption.CanHalfCut
            && !availableCutOption.CanPauseToCut
            && !availableCutOption.CanPrintCutMark
            && !availableCutOption.CanChainPrint
            && availableCutOption.CanFlipHorizontal
            && !availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.TD_A;
        }

        if (
            !availableCutOption.CanAutoCut
            && !availableCutOption.CanCutAtEnd
            && !availableCutOption.CanHalfCut
            && !availableCutOption.CanPauseToCut
            && !availableCutOption.CanPrintCutMark
            && !availableCutOption.CanChainPrint
            && availableCutOption.CanFlipHorizontal
            && !availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.QL_A;
        }

        if (
            availableCutOption.CanAutoCut
            && availableCutOption.CanCutAtEnd
            && !availableCutOption.CanHalfCut
            && !availableCutOption.CanPauseToCut
            && !availableCutOption.CanPrintCutMark
            && !availableCutOption.CanChainPrint
            && availableCutOption.CanFlipHorizontal
            && !availableCutOption.CanNotCutForSpecialTape
        )
        {
            return CutOptionPattern.QL_B;
        }

        return CutOptionPattern.Unknown;
    }

    /// <summary>
    /// The special-tape flag overrides everything else. Otherwise the auto-cut and chain-print pair
    /// picks one of four icons; for example, auto on and chain off gives CutAutoIconTemplate.
    /// </summary>
    private string GetCutImageResourceNamePT_A(CutOption cutOptionSetting)
    {
        if (cutOptionSetting.CanNotCutForSpecialTape)
        {
            return "CutSpecialIconTemplate";
        }

        return (cutOptionSetting.CanAutoCut, cutOptionSetting.CanChainPrint) switch
        {
            (true, true) => "CutAutoChainIconTemplate",
            (true, false) => "CutAutoIconTemplate",
            (false, true) => "CutChainIconTemplate",
            (false, false) => "CutNoneIconTemplate",
        };
    }

    /// <summary>
    /// As with PT_A, special tape wins first. Then all eight combinations of auto, half and chain
    /// get their own icon.
    /// </summary>
    private string GetCutImageResourceNamePT_C(CutOption cutOptionSetting)
    {
        if (cutOptionSetting.CanNotCutForSpecialTape)
        {
            return "CutSpecialIconTemplate";
        }

        return (
            cutOptionSetting.CanAutoCut,
            cutOptionSetting.CanHalfCut,
            cutOptionSetting.CanChainPrint
        ) switch
        {
            (true, true, true) => "CutAutoHalfChainIconTemplate",
            (true, true, false) => "CutAutoHalfIconTemplate",
            (true, false, true) => "CutAutoChainIconTemplate",
            (false, true, true) => "CutHalfChainIconTemplate",
            (true, false, false) => "CutAutoIconTemplate",
            (false, true, false) => "CutHalfIconTemplate",
            (false, false, true) => "CutChainIconTemplate",
            (false, false, false) => "CutNoneIconTemplate",
        };
    }

    /// <summary>
    /// There is no special-tape check here. When neither cut mark nor chain print is set, the
    /// result falls back to the special icon.
    /// </summary>
    private string GetCutImageResourceNamePT_D(CutOption cutOptionSetting)
    {
        return (cutOptionSetting.CanPrintCutMark, cutOptionSetting.CanChainPrint) switch
        {
            (true, true) => "CutMarkChainIconTemplate",
            (true, false) => "CutMarkIconTemplate",
            (false, true) => "CutChainIconTemplate",
            (false, false) => "CutSpecialIconTemplate",
        };
    }

    /// <summary>
    /// Only the auto-cut flag matters for this pattern.
    /// </summary>
    private string GetCutImageResourceNamePT_G(CutOption cutOptionSetting)
    {
        return cutOptionSetting.CanAutoCut
            ? "FLeTypeCutAutoIconTemplate"
            : "FLeTypeCutNoneIconTemplate";
    }

    /// <summary>
    /// Pause plus chain reuses the auto-chain icon, and with both off the special icon is shown.
    /// </summary>
    private string GetCutImageResourceNamePT_H(CutOption cutOptionSetting)
    {
        if (cutOptionSetting.CanNotCutForSpecialTape)
        {
            return "CutSpecialIconTemplate";
        }

        return (cutOptionSetting.CanPauseToCut, cutOptionSetting.CanChainPrint) switch
        {
            (true, true) => "CutAutoChainIconTemplate",
            (true, false) => "CutPauseIconTemplate",
            (false, true) => "CutChainIconTemplate",
            (false, false) => "CutSpecialIconTemplate",
        };
    }

    /// <summary>
    /// With auto cut on, the CanCutAtEnd flag does not change the icon. With auto cut off, it
    /// chooses between the none and chain icons.
    /// </summary>
    private string GetCutImageResourceNameQL_B(CutOption cutOptionSetting)
    {
        return (cutOptionSetting.CanAutoCut, cutOptionSetting.CanCutAtEnd) switch
        {
            (true, true) => "FLeTypeCutAutoIconTemplate",
            (true, false) => "FLeTypeCutAutoIconTemplate",
            (false, true) => "CutNoneIconTemplate",
            (false, false) => "CutChainIconTemplate",
        };
    }
}
