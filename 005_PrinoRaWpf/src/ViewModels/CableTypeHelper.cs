/*
 * Maps a label library cable object to the app's cable type by reading its properties once. Each
 * library cable kind maps to one UI type, patch panels are split further by their UI type into
 * breaker box, terminal block or plain patch panel, and any other kind falls back to Other.
 */
using LibLbx;
using PtCableType = LibLbx.CableType;

namespace PrinoRa.Wpf.ViewModels;
public static class CableTypeHelper
{
    public static CableType GetCableType(this ICableObj obj)
    {
        var prop = obj.GetProperties();
        return prop.Type switch
        {
            PtCableType.Selflami => CableType.SelfLaminating,
            PtCableType.Wrap => CableType.CableWrap,
            PtCableType.Flag => CableType.CableFlag,
            PtCableType.Diecutflaglabel => CableType.DiecutFlag,
            PtCableType.Heatshrink => CableType.HeatShrinkTube,
            PtCableType.Faceplate => CableType.Faceplate,
            PtCableType.Patchpanel => prop.PatchPanelData.UIType switch
            {
                PatchPanelUIType.BreakerBox => CableType.BreakerBox,
                PatchPanelUIType.TerminalBlock => CableType.TerminalBlock,
                _ => CableType.PatchPanel,
            },
            PtCableType.Punchdown => CableType.PunchDownBlock,
            _ => CableType.Other,
        };
    }
}
