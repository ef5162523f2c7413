/*
 * Converts between the cable enums nested in PtCableObjectProperty and their LibLbx counterparts,
 * in both directions, through six private tables. Each pair of public methods shares one table:
 * the forward method looks the key up, and the reverse method searches the values and returns the
 * first matching key. Within each table every value is distinct, so the reverse search finds at
 * most one key and a round trip through both methods returns the starting member. In the reverse
 * methods and the ContainsKey-guarded forward methods, a member absent from the table becomes a
 * fixed fallback such as Dia, AWG0000, Layout1 or the none member.
 */
using PrinoRa.Wpf.Utils;
using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Model;

internal static class CableTypeEnumUtil
{

  /// <summary>
  /// Six units of measure, each paired with the LibLbx member of the same name; any other
  /// LibLbx.UomType reads back as Dia.
  /// </summary>
  private static readonly Dictionary<PtCableObjectProperty.CableWrapUomType, LibLbx.UomType> _cableWrapUomTypeDictionary
    = new()
    {
        { PtCableObjectProperty.CableWrapUomType.Dia, LibLbx.UomType.Dia },
        { PtCableObjectProperty.CableWrapUomType.LEN, LibLbx.UomType.LEN },
        { PtCableObjectProperty.CableWrapUomType.CAT5_6, LibLbx.UomType.CAT5_6 },
        { PtCableObjectProperty.CableWrapUomType.CAT6e, LibLbx.UomType.CAT6e },
        { PtCableObjectProperty.CableWrapUomType.COAX, LibLbx.UomType.COAX },
        { PtCableObjectProperty.CableWrapUomType.AWG, LibLbx.UomType.AWG },
    };

  /// <summary>
  /// Only the thirteen gauges listed here are paired; a LibLbx.AwgType member not listed converts
  /// back to AWG0000.
  /// </summary>
  private static readonly Dictionary<PtCableObjectProperty.CableWrapAwgType, LibLbx.AwgType> _cableWrapAwgTypeDictionary
    = new()
    {
        { PtCableObjectProperty.CableWrapAwgType.AWG0000, LibLbx.AwgType.AWG0000 },
        { PtCableObjectProperty.CableWrapAwgType.AWG000, LibLbx.AwgType.AWG000 },
        { PtCableObjectProperty.CableWrapAwgType.AWG00, LibLbx.AwgType.AWG00 },
        { PtCableObjectProperty.CableWrapAwgType.AWG0, LibLbx.AwgType.AWG0 },
        { PtCableObjectProperty.CableWrapAwgType.AWG1, LibLbx.AwgType.AWG1 },
        { PtCableObjectProperty.CableWrapAwgType.AWG2, LibLbx.AwgType.AWG2 },
        { PtCableObjectProperty.CableWrapAwgType.AWG3, LibLbx.AwgType.AWG3 },
        { PtCableObjectProperty.CableWrapAwgType.AWG4, LibLbx.AwgType.AWG4 },
        { PtCableObjectProperty.CableWrapAwgType.AWG6, LibLbx.AwgType.AWG6 },
        { PtCableObjectProperty.CableWrapAwgType.AWG8, LibLbx.AwgType.AWG8 },
        { PtCableObjectProperty.CableWrapAwgType.AWG10, LibLbx.AwgType.AWG10 },
        { PtCableObjectProperty.CableWrapAwgType.AWG12, LibLbx.AwgType.AWG12 },
        { PtCableObjectProperty.CableWrapAwgType.AWG14, LibLbx.AwgType.AWG14 },
    };

  private static readonly Dictionary<PtCableObjectProperty.CableFlagLayoutType, LibLbx.FlagLayout> _cableFlagTypeDictionary
    = new()
    {
        { PtCableObjectProperty.CableFlagLayoutType.Layout1, LibLbx.FlagLayout.Layout1 },
        { PtCableObjectProperty.CableFlagLayoutType.Layout2, LibLbx.FlagLayout.Layout2 },
        { PtCableObjectProperty.CableFlagLayoutType.Layout3, LibLbx.FlagLayout.Layout3 },
        { PtCableObjectProperty.CableFlagLayoutType.Layout4, LibLbx.FlagLayout.Layout4 },
    };

  private static readonly Dictionary<PtCableObjectProperty.DiecutFlagLayoutType, LibLbx.DiecutFlagLayout> _diecutFlagTypeDictionary
    = new()
    {
        { PtCableObjectProperty.DiecutFlagLayoutType.Layout1, LibLbx.DiecutFlagLayout.Layout1 },
        { PtCableObjectProperty.DiecutFlagLayoutType.Layout2, LibLbx.DiecutFlagLayout.Layout2 },
        { PtCableObjectProperty.DiecutFlagLayoutType.Layout3, LibLbx.DiecutFlagLayout.Layout3 },
        { PtCableObjectProperty.DiecutFlagLayoutType.Layout4, LibLbx.DiecutFlagLayout.Layout4 },
    };

  /// <summary>
  /// The names differ between the two enums, so Horizontal becomes E_PD_HORIZONTAL and Backbone
  /// becomes E_PD_BACKBONE.
  /// </summary>
  private static readonly Dictionary<PtCableObjectProperty.PunchDownSequenceType, LibLbx.SequenceType> _punchDownSequenceDictionary
    = new()
    {
        { PtCableObjectProperty.PunchDownSequenceType.NONE, LibLbx.SequenceType.NONE },
        { PtCableObjectProperty.PunchDownSequenceType.Horizontal, LibLbx.SequenceType.E_PD_HORIZONTAL },
        { PtCableObjectProperty.PunchDownSequenceType.Backbone, LibLbx.SequenceType.E_PD_BACKBONE },
    };

  /// <summary>
  /// Tic maps to a LibLbx member of the same name, while the other five map to E_SEP_ members, for
  /// example Dash to E_SEP_DASH.
  /// </summary>
  private static readonly Dictionary<PtCableObjectProperty.PatchPanelSeparatorType, LibLbx.SeparatorType> _patchPanelSeparatorTypeDictionary
    = new()
    {
        { PtCableObjectProperty.PatchPanelSeparatorType.None, LibLbx.SeparatorType.E_SEP_NONE },
        { PtCableObjectProperty.PatchPanelSeparatorType.Tic, LibLbx.SeparatorType.Tic },
        { PtCableObjectProperty.PatchPanelSeparatorType.Dash, LibLbx.SeparatorType.E_SEP_DASH },
        { PtCableObjectProperty.PatchPanelSeparatorType.Line, LibLbx.SeparatorType.E_SEP_LINE },
        { PtCableObjectProperty.PatchPanelSeparatorType.Bold, LibLbx.SeparatorType.E_SEP_BOLD },
        { PtCableObjectProperty.PatchPanelSeparatorType.Frame, LibLbx.SeparatorType.E_SEP_FRAME },
    };

  public static LibLbx.UomType ToPtCableWrapUomType(this PtCableObjectProperty.CableWrapUomType type)
  {
    // Looks the key up through the Get helper and passes Dia as the fallback value.
    return _cableWrapUomTypeDictionary.Get(type, LibLbx.UomType.Dia);
  }

  public static PtCableObjectProperty.CableWrapUomType ToCableWrapUomType(this LibLbx.UomType type)
  {
    // ContainsValue is checked first because First throws InvalidOperationException when no pair
    // matches.
    if (!_cableWrapUomTypeDictionary.ContainsValue(type))
    {
      return PtCableObjectProperty.CableWrapUomType.Dia;
    }
    // Linear scan of six pairs; since the values are distinct, LibLbx.UomType.COAX yields
    // CableWrapUomType.COAX and nothing else.
    return _cableWrapUomTypeDictionary.First(x => x.Value == type).Key;
  }

  public static LibLbx.AwgType ToPtCableWrapAwgType(this PtCableObjectProperty.CableWrapAwgType type)
  {
    // Same lookup pattern as the unit conversion, with AWG0000 as the fallback value.
    return _cableWrapAwgTypeDictionary.Get(type, LibLbx.AwgType.AWG0000);
  }

  public static PtCableObjectProperty.CableWrapAwgType ToCableWrapAwgType(this LibLbx.AwgType type)
  {
    // Guards First, which would throw for a gauge that appears in no pair.
    if (!_cableWrapAwgTypeDictionary.ContainsValue(type))
    {
      return PtCableObjectProperty.CableWrapAwgType.AWG0000;
    }
    return _cableWrapAwgTypeDictionary.First(x => x.Value == type).Key;
  }

  public static LibLbx.FlagLayout ToPtCableFlagLayout(this PtCableObjectProperty.CableFlagLayoutType type)
  {
    // Layout1 is the fallback value for the flag layout lookup.
    return _cableFlagTypeDictionary.Get(type, LibLbx.FlagLayout.Layout1);
  }

  public static PtCableObjectProperty.CableFlagLayoutType ToCableFlagLayout(this LibLbx.FlagLayout type)
  {
    // A LibLbx.FlagLayout outside the four paired layouts converts to Layout1 instead of throwing.
    if (!_cableFlagTypeDictionary.ContainsValue(type))
    {
      return PtCableObjectProperty.CableFlagLayoutType.Layout1;
    }
    return _cableFlagTypeDictionary.First(x => x.Value == type).Key;
  }

  public static LibLbx.DiecutFlagLayout ToPtDieCutFlagLayout(this PtCableObjectProperty.DiecutFlagLayoutType type)
  {
    // ContainsKey guards the indexer, which throws KeyNotFoundException for a key missing from the
    // table.
    if (!_diecutFlagTypeDictionary.ContainsKey(type))
    {
      return LibLbx.DiecutFlagLayout.Layout1;
    }
    return _diecutFlagTypeDictionary[type];
  }

  public static PtCableObjectProperty.DiecutFlagLayoutType ToDieCutFlagLayout(this LibLbx.DiecutFlagLayout type)
  {
    // Guards First, so an unpaired die-cut layout becomes Layout1.
    if (!_diecutFlagTypeDictionary.ContainsValue(type))
    {
      return PtCableObjectProperty.DiecutFlagLayoutType.Layout1;
    }
    return _diecutFlagTypeDictionary.First(x => x.Value == type).Key;
  }

  public static LibLbx.SequenceType ToPtPunchDownSequence(this PtCableObjectProperty.PunchDownSequenceType type)
  {
    // Same guard as the die-cut lookup; a missing key yields NONE.
    if (!_punchDownSequenceDictionary.ContainsKey(type))
    {
      return LibLbx.SequenceType.NONE;
    }
    return _punchDownSequenceDictionary[type];
  }

  public static PtCableObjectProperty.PunchDownSequenceType ToPunchDownSequence(this LibLbx.SequenceType type)
  {
    if (!_punchDownSequenceDictionary.ContainsValue(type))
    {
      return PtCableObjectProperty.PunchDownSequenceType.NONE;
    }
    // For example, LibLbx.SequenceType.E_PD_BACKBONE scans to the Backbone key.
    return _punchDownSequenceDictionary.First(x => x.Value == type).Key;
  }

  public static LibLbx.SeparatorType ToPtPatchPanelSeparator(this PtCableObjectProperty.PatchPanelSeparatorType type)
  {
    if (!_patchPanelSeparatorTypeDictionary.ContainsKey(type))
    {
      // A separator missing from the table becomes E_SEP_NONE.
      return LibLbx.SeparatorType.E_SEP_NONE;
    }
    return _patchPanelSeparatorTypeDictionary[type];
  }

  public static PtCableObjectProperty.PatchPanelSeparatorType ToPatchPanelSeparator(this LibLbx.SeparatorType type)
  {
    if (!_patchPanelSeparatorTypeDictionary.ContainsValue(type))
    {
      return PtCableObjectProperty.PatchPanelSeparatorType.None;
    }
    // For example, E_SEP_FRAME yields Frame and Tic yields Tic.
    return _patchPanelSeparatorTypeDictionary.First(x => x.Value == type).Key;
  }
}
