using LibLbx;
using PtCableType = LibLbx.CableType;

namespace PrinoRa.Wpf.ViewModels;
public static class CableTypeHelper
{
    /// <summary>
    /// Patch panels split into three UI types by PatchPanelData.UIType, and any unmapped type
    /// becomes Other.
    /// </summary>
    public static CableType GetCableType(this ICableObj obj)
    {
        var prop = obj.GetProperties();
        return prop.Type switch
        {
            PtCableType.SelfLaminating => CableType.SelfLaminating,
            PtCableType.CableWrap => CableType.CableWrap,
            PtCableType.Flag => CableType.CableFlag,
            PtCableType.Diecut => CableType.DiecutFlag,
            PtCableType.HeatSrhinkTube => CableType.HeatShrinkTube,
            PtCableType.FacePlate => CableType.Faceplate,
            PtCableType.PatchPanel => prop.PatchPanelData.UIType switch
            {
                PatchPanelUIType.BreakerBox => CableType.BreakerBox,
                PatchPanelUIType.TerminalBlock => CableType.TerminalBlock,
                _ => CableType.PatchPanel,
            },
            PtCableType.PunchDownBlock => CableType.PunchDownBlock,
            _ => CableType.Other,
        };
    }
}
