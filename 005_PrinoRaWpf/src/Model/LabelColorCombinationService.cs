/*
 * Maps a printer model name and a media id to the ink-on-paper color combinations offered for that
 * media, and picks a default among them. GetSupportedColorList routes first by printer family
 * (TD/RJ, then QL, then QL2) and otherwise reads the id as a PT media type. Each route picks one
 * of the static type lists below and hands it to GenerateSupportedColorList. That helper turns
 * each enum value into a LabelColorCombination through one of two mapping tables: a multi-ink
 * table with no display name for QL and QL2, or a single-ink table plus a composed name for
 * everything else. GetDefaultColor then searches such a built list by ink and paper ids.
 */
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Has no per-call state, so the methods can be called in any order and any number of times.
/// </summary>
public static class LabelColorCombinationService
{
    /// <summary>
    /// The full choice for ordinary PT tapes, and also for PT media ids that match no named group.
    /// Entry order becomes the order of the returned list. Because GetDefaultColor takes the first
    /// match, an earlier entry wins over a later one with the same ink and paper ids. For instance,
    /// BlackOnWhite and RibbonBlackOnWhite both resolve to black ink on white paper and differ only
    /// in their display name.
    /// </summary>
    private static readonly List<LabelColorCombinationType> TapeColorList =
    [
        LabelColorCombinationType.BlackOnClear,
        LabelColorCombinationType.RedOnClear,
        LabelColorCombinationType.BlueOnClear,
        LabelColorCombinationType.WhiteOnClear,
        LabelColorCombinationType.BlackOnWhite,
        LabelColorCombinationType.RedOnWhite,
        LabelColorCombinationType.BlueOnWhite,
        LabelColorCombinationType.WhiteOnBlack,
        LabelColorCombinationType.GoldOnBlack,
        LabelColorCombinationType.BlackOnRed,
        LabelColorCombinationType.WhiteOnRed,
        LabelColorCombinationType.BlackOnBlue,
        LabelColorCombinationType.WhiteOnBlue,
        LabelColorCombinationType.BlackOnYellow,
        LabelColorCombinationType.BlackOnGreen,
        LabelColorCombinationType.WhiteOnGreen,
        LabelColorCombinationType.BlackOnFluOrange,
        LabelColorCombinationType.BlackOnFluYellow,
        LabelColorCombinationType.BlackOnPastelPink,
        LabelColorCombinationType.BlackOnPastelPurple,
        LabelColorCombinationType.BlackOnMatteClear,
        LabelColorCombinationType.RedOnMatteClear,
        LabelColorCombinationType.BlueOnMatteClear,
        LabelColorCombinationType.GoldOnMatteClear,
        LabelColorCombinationType.WhiteOnMatteClear,
        LabelColorCombinationType.BlackOnMatteSilver,
        LabelColorCombinationType.WhiteOnSatinGold,
        LabelColorCombinationType.BlackOnSatinGold,
        LabelColorCombinationType.GoldOnSatinSilver,
        LabelColorCombinationType.WhiteOnLimeGreen,
        LabelColorCombinationType.WhiteOnLightGray,
        LabelColorCombinationType.WhiteOnBerryPink,
        LabelColorCombinationType.BlackOnPremiumGold,
        LabelColorCombinationType.WhiteOnPremiumSilver,
        LabelColorCombinationType.FabricBlueOnWhite,
        LabelColorCombinationType.FabricBlueOnYellow,
        LabelColorCombinationType.FabricBlueOnPink,
        LabelColorCombinationType.FabricBlueOnBlue,
        LabelColorCombinationType.FlexibleBlackOnWhite,
        LabelColorCombinationType.FlexibleBlackOnYellow,
        LabelColorCombinationType.RibbonGoldOnRed,
        LabelColorCombinationType.RibbonGoldOnDarkBlue,
        LabelColorCombinationType.RibbonGoldOnWhite,
        LabelColorCombinationType.RibbonGoldOnLightPink,
        LabelColorCombinationType.RibbonBlackOnWhite,
        LabelColorCombinationType.RibbonGoldOnLightBlue,
        LabelColorCombinationType.RibbonGoldOnBlack,
        LabelColorCombinationType.RibbonGoldOnMintGreen,
        LabelColorCombinationType.RibbonBlackOnSilver,
        LabelColorCombinationType.StencilBlackOnStencilWhite
    ];

    /// <summary>
    /// The first HS size group, PT_HS_5_8mm through PT_HS_23_6mm, offers only this entry. The
    /// matching GetDefaultColor branch searches for paper id 112.
    /// </summary>
    private static readonly List<LabelColorCombinationType> HsColorList =
    [
        LabelColorCombinationType.BlackOnTubeWhite
    ];

    /// <summary>
    /// Serves every HS media in the second case group of GetSupportedColorList, from PT_HS_5_2mm to
    /// PT_HS_31_0mm. The matching GetDefaultColor branch searches for paper id 113.
    /// </summary>
    private static readonly List<LabelColorCombinationType> Hs31ColorList =
    [
        LabelColorCombinationType.BlackOnTubeOthers
    ];

    /// <summary>
    /// Holds the same single entry as FlColorList. GetDefaultColor searches paper id 2 for both SL
    /// and FL media.
    /// </summary>
    private static readonly List<LabelColorCombinationType> SlColorList =
    [
        LabelColorCombinationType.BlackOnOthers
    ];

    /// <summary>
    /// Used only for PT_FL_21mmx45mm.
    /// </summary>
    private static readonly List<LabelColorCombinationType> FlColorList =
    [
        LabelColorCombinationType.BlackOnOthers
    ];

    /// <summary>
    /// The only list used for TD and RJ printers, whatever the media id. It goes through the non-QL
    /// path, so its one entry gets a composed name.
    /// </summary>
    private static readonly List<LabelColorCombinationType> TDPrinterColorList =
    [
        LabelColorCombinationType.BlackOnWhite
    ];

    /// <summary>
    /// Chosen only for QL 62 mm media, including its x2 to x4 variants, on models that
    /// IsQLSupportMultiColorPrinter accepts. It adds the two-ink BlackAndRedOnWhite entry to plain
    /// black on white.
    /// </summary>
    private static readonly List<LabelColorCombinationType> DKMultiColorList =
    [
        LabelColorCombinationType.BlackOnWhite,
        LabelColorCombinationType.BlackAndRedOnWhite
    ];

    /// <summary>
    /// Used by QL printers both for 62 mm media on single-color models and for every other QL media
    /// id.
    /// </summary>
    private static readonly List<LabelColorCombinationType> DKColorList =
    [
        LabelColorCombinationType.BlackOnWhite
    ];

    /// <summary>
    /// Matches DNMonoColorList with BlackAndRedOnWhite inserted second. Every entry here has its
    /// own case in GetMultiInkAndPaperColors, the table that QL2 lists go through.
    /// </summary>
    private static readonly List<LabelColorCombinationType> DNMultiColorList =
    [
        LabelColorCombinationType.BlackOnWhite,
        LabelColorCombinationType.BlackAndRedOnWhite,
        LabelColorCombinationType.BlackOnRed,
        LabelColorCombinationType.BlackOnOrange,
        LabelColorCombinationType.BlackOnLimeGreen,
        LabelColorCombinationType.BlackOnPastelPurple,
        LabelColorCombinationType.BlackOnBlue,
        LabelColorCombinationType.BlackOnYellow
    ];

    /// <summary>
    /// Chosen for QL2 62 mm media when the model is not accepted by IsQLSupportMultiColorPrinter.
    /// </summary>
    private static readonly List<LabelColorCombinationType> DNMonoColorList =
    [
        LabelColorCombinationType.BlackOnWhite,
        LabelColorCombinationType.BlackOnRed,
        LabelColorCombinationType.BlackOnOrange,
        LabelColorCombinationType.BlackOnLimeGreen,
        LabelColorCombinationType.BlackOnPastelPurple,
        LabelColorCombinationType.BlackOnBlue,
        LabelColorCombinationType.BlackOnYellow
    ];

    /// <summary>
    /// Holds the QL2 wristband media choices: the mono list without BlackOnYellow, six entries.
    /// </summary>
    private static readonly List<LabelColorCombinationType> DNWristbandColorList =
    [
        LabelColorCombinationType.BlackOnWhite,
        LabelColorCombinationType.BlackOnRed,
        LabelColorCombinationType.BlackOnOrange,
        LabelColorCombinationType.BlackOnLimeGreen,
        LabelColorCombinationType.BlackOnPastelPurple,
        LabelColorCombinationType.BlackOnBlue
    ];

    /// <summary>
    /// Fallback for every QL2 media id other than the 62 mm and wristband cases.
    /// </summary>
    private static readonly List<LabelColorCombinationType> DNColorList =
    [
        LabelColorCombinationType.BlackOnWhite
    ];

    /// <summary>
    /// テープの色設定がサポートしている色条件のリストを取得する
    /// </summary>
    public static List<LabelColorCombination> GetSupportedColorList(int mediaId, string modelName)
    {
        // The order of checks matters. The model name is tested before the media id because the
        // same integer is read as a different enum (PT, QL or QL2) depending on the family. A TD
        // or RJ model returns here without the id being looked at.
        if (PrinterUtil.IsTDOrRJPrinter(modelName))
        {
            return GenerateSupportedColorList(TDPrinterColorList);
        }

        if (PrinterUtil.IsQLPrinter(modelName))
        {
            return GetQLSupportedColorList(modelName, mediaId);
        }

        if (PrinterUtil.IsQL2Printer(modelName))
        {
            return GetQL2SupportedColorList(modelName, mediaId);
        }

        // Only models outside TD/RJ, QL and QL2 reach this point, so mediaId is interpreted as a
        // PT media type.
        switch ((MediaTypeForPT)mediaId)
        {
            case MediaTypeForPT.PT_6mm:
            case MediaTypeForPT.PT_9mm:
            case MediaTypeForPT.PT_12mm:
            case MediaTypeForPT.PT_18mm:
            case MediaTypeForPT.PT_24mm:
            case MediaTypeForPT.PT_36mm:
            case MediaTypeForPT.PT_3_5mm:
            case MediaTypeForPT.PT_12mm_x2:
            case MediaTypeForPT.PT_18mm_x2:
            case MediaTypeForPT.PT_24mm_x2:
            case MediaTypeForPT.PT_36mm_x2:
            case MediaTypeForPT.PT_12mm_x3:
            case MediaTypeForPT.PT_18mm_x3:
            case MediaTypeForPT.PT_24mm_x3:
            case MediaTypeForPT.PT_36mm_x3:
            case MediaTypeForPT.PT_12mm_x4:
            case MediaTypeForPT.PT_18mm_x4:
            case MediaTypeForPT.PT_24mm_x4:
            case MediaTypeForPT.PT_36mm_x4:
                return GenerateSupportedColorList(TapeColorList);
            // The first HS group gets the tube-white list.
            case MediaTypeForPT.PT_HS_5_8mm:
            case MediaTypeForPT.PT_HS_8_8mm:
            case MediaTypeForPT.PT_HS_11_7mm:
            case MediaTypeForPT.PT_HS_17_7mm:
            case MediaTypeForPT.PT_HS_23_6mm:
                return GenerateSupportedColorList(HsColorList);
            // The second HS group gets the tube-others list.
            case MediaTypeForPT.PT_HS_5_2mm:
            case MediaTypeForPT.PT_HS_9_0mm:
            case MediaTypeForPT.PT_HS_11_2mm:
            case MediaTypeForPT.PT_HS_21_0mm:
            case MediaTypeForPT.PT_HS_31_0mm:
                return GenerateSupportedColorList(Hs31ColorList);
            case MediaTypeForPT.PT_SL_24mm:
            case MediaTypeForPT.PT_SL_36mm:
                return GenerateSupportedColorList(SlColorList);
            case MediaTypeForPT.PT_FL_21mmx45mm:
                return GenerateSupportedColorList(FlColorList);
            // Any other value gets the full tape list rather than an empty one, including a cast
            // integer that matches no named PT member.
            default:
                return GenerateSupportedColorList(TapeColorList);
        }
    }

    /// <summary>
    /// QL2のテープ色のサポート状況を取得する
    /// </summary>
    public static List<LabelColorCombination> GetQL2SupportedColorList(string modelName, int mediaId)
    {
        // The 62 mm media and its x2 to x4 variants choose the multi- or mono-color list by model.
        // The true argument routes every entry through the multi-ink mapping, so the resulting
        // combinations carry no display name.
        switch ((MediaTypeForQL2)mediaId)
        {
            case MediaTypeForQL2.QL2_62mm:
            case MediaTypeForQL2.QL2_62mmx2:
            case MediaTypeForQL2.QL2_62mmx3:
            case MediaTypeForQL2.QL2_62mmx4:
                return GenerateSupportedColorList(
                    PrinterUtil.IsQLSupportMultiColorPrinter(modelName) ? DNMultiColorList : DNMonoColorList, true);
            case MediaTypeForQL2.QL2_25mmx254mm_Wristband:
                return GenerateSupportedColorList(DNWristbandColorList, true);
            default:
                return GenerateSupportedColorList(DNColorList, true);
        }
    }

    /// <summary>
    /// QLのテープ色のサポート状況を取得する
    /// </summary>
    public static List<LabelColorCombination> GetQLSupportedColorList(string modelName, int mediaId)
    {
        // Mirrors the QL2 method but uses the shorter DK lists. Only 62 mm media on a multi-color
        // model gain BlackAndRedOnWhite; every other QL media id gets black on white alone.
        switch ((MediaTypeForQL)mediaId)
        {
            case MediaTypeForQL.QL_62mm:
            case MediaTypeForQL.QL_62mmx2:
            case MediaTypeForQL.QL_62mmx3:
            case MediaTypeForQL.QL_62mmx4:
                return GenerateSupportedColorList(
                    PrinterUtil.IsQLSupportMultiColorPrinter(modelName) ? DKMultiColorList : DKColorList,
                    isQLPrinter: true);
            default:
                return GenerateSupportedColorList(DKColorList, isQLPrinter: true);
        }
    }

    /// <summary>
    /// デフォルトの色設定を取得する
    /// </summary>
    public static LabelColorCombination? GetDefaultColor(MediaTypeForPT mediaType,
        IEnumerable<LabelColorCombination> colorList)
    {
        // Handles only PT media types, grouped as in GetSupportedColorList except that FL shares
        // the SL branch. Each branch looks for ink id 8 paired with a group-specific paper id.
        // FirstOrDefault returns null when the supplied list has no such entry, so callers must
        // handle a missing default. Example: for PT_HS_9_0mm the search is ink 8 on paper 113.
        switch (mediaType)
        {
            case MediaTypeForPT.PT_6mm:
            case MediaTypeForPT.PT_9mm:
            case MediaTypeForPT.PT_12mm:
            case MediaTypeForPT.PT_18mm:
            case MediaTypeForPT.PT_24mm:
            case MediaTypeForPT.PT_36mm:
            case MediaTypeForPT.PT_3_5mm:
            case MediaTypeForPT.PT_12mm_x2:
            case MediaTypeForPT.PT_18mm_x2:
            case MediaTypeForPT.PT_24mm_x2:
            case MediaTypeForPT.PT_36mm_x2:
            case MediaTypeForPT.PT_12mm_x3:
            case MediaTypeForPT.PT_18mm_x3:
            case MediaTypeForPT.PT_24mm_x3:
            case MediaTypeForPT.PT_36mm_x3:
            case MediaTypeForPT.PT_12mm_x4:
            case MediaTypeForPT.PT_18mm_x4:
            case MediaTypeForPT.PT_24mm_x4:
            case MediaTypeForPT.PT_36mm_x4:
                // Regular tapes and their multi-width variants look for paper id 1.
                return colorList.FirstOrDefault(x => x.InkColor.Id == 8 && x.PaperColor.Id == 1);
            case MediaTypeForPT.PT_HS_5_8mm:
            case MediaTypeForPT.PT_HS_8_8mm:
            case MediaTypeForPT.PT_HS_11_7mm:
            case MediaTypeForPT.PT_HS_17_7mm:
            case MediaTypeForPT.PT_HS_23_6mm:
                return colorList.FirstOrDefault(x => x.InkColor.Id == 8 && x.PaperColor.Id == 112);
            case MediaTypeForPT.PT_HS_5_2mm:
            case MediaTypeForPT.PT_HS_9_0mm:
            case MediaTypeForPT.PT_HS_11_2mm:
            case MediaTypeForPT.PT_HS_21_0mm:
            case MediaTypeForPT.PT_HS_31_0mm:
                return colorList.FirstOrDefault(x => x.InkColor.Id == 8 && x.PaperColor.Id == 113);
            case MediaTypeForPT.PT_FL_21mmx45mm:
            case MediaTypeForPT.PT_SL_24mm:
            case MediaTypeForPT.PT_SL_36mm:
                return colorList.FirstOrDefault(x => x.InkColor.Id == 8 && x.PaperColor.Id == 2);
            // Unlisted PT values use the same search as regular tapes.
            default:
                return colorList.FirstOrDefault(x => x.InkColor.Id == 8 && x.PaperColor.Id == 1);
        }
    }

    /// <summary>
    /// 文字色と背景色の組み合わせのリストを生成する
    /// </summary>
    private static List<LabelColorCombination> GenerateSupportedColorList(
        List<LabelColorCombinationType> supportedColorTypeList, bool isQLPrinter = false)
    {
        // Select keeps the input order, and ToList builds a new list on each call. Callers
        // therefore get their own list of newly constructed LabelColorCombination objects every
        // time.
        return
            supportedColorTypeList
                .Select(x => GenerateLabelColorCombination(x, isQLPrinter))
                .ToList();
    }

    private static LabelColorCombination GenerateLabelColorCombination(
        LabelColorCombinationType labelColorCombinationType, bool isQLPrinter)
    {
        // The QL flag decides which mapping table and which constructor shape are used. QL and QL2
        // combinations can carry a second ink and get a null name. Other combinations get a
        // composed name and no second ink.
        if (isQLPrinter)
        {
            // The same enum value can resolve differently on the two paths. BlackOnYellow gives
            // DNYellow paper here but Yellow paper on the single-ink path below.
            var (inkColor, secondInkColor, paperColor) = GetMultiInkAndPaperColors(labelColorCombinationType);
            var colorInk = LabelColorGenerator.GenerateInkColor(inkColor);
            var colorPaper = LabelColorGenerator.GeneratePaperColor(paperColor);
            // Only BlackAndRedOnWhite yields a second ink. For every other type, secondInkColor is
            // null and so is secondColorInk.
            var secondColorInk = secondInkColor is null
                ? null
                : LabelColorGenerator.GenerateInkColor(secondInkColor.Value);
            return new LabelColorCombination(
                colorInk,
                colorPaper,
                null,
                secondColorInk
            );
        }

        // Example: RedOnMatteClear resolves to red ink on matte clear paper with display type
        // Matte, giving "<paper name>(Matte)/<ink name>". BlackOnWhite has no display type, so it
        // becomes "<paper name>/<ink name>". The paper name always comes first.
        var (inkColor1, paperColor1) = GetInkAndPaperColors(labelColorCombinationType);
        var colorInk1 = LabelColorGenerator.GenerateInkColor(inkColor1);
        var colorPaper1 = LabelColorGenerator.GeneratePaperColor(paperColor1);
        var displayLabelType = GetDisplayLabelType(labelColorCombinationType);
        // string.IsNullOrEmpty covers the null that GetDisplayLabelType returns for untagged
        // types, which selects the plain form.
        var name = string.IsNullOrEmpty(displayLabelType)
            ? colorPaper1.Name + "/" + colorInk1.Name
            : $"{colorPaper1.Name}({displayLabelType})/{colorInk1.Name}";
        return new LabelColorCombination(
            colorInk1,
            colorPaper1,
            name
        );
    }

    /// <summary>
    /// This is the single-ink table for PT and TD/RJ. White-ink entries on clear, red and blue use
    /// their own papers (ClearWhite, RedWhite, BlueWhite) rather than the Clear, Red and Blue
    /// papers of the matching black-ink entries. Types without a case here, such as
    /// BlackAndRedOnWhite or BlackOnOrange, fall through to black on white.
    /// </summary>
    private static (InkColor inkColor, PaperColor paperColor) GetInkAndPaperColors(
        LabelColorCombinationType labelColorCombinationType)
    {
        return labelColorCombinationType switch
        {
            LabelColorCombinationType.BlackOnClear => (InkColor.Black, PaperColor.Clear),
            LabelColorCombinationType.BlackOnMatteClear => (InkColor.Black, PaperColor.MatteClear),
            LabelColorCombinationType.RedOnClear => (InkColor.Red, PaperColor.Clear),
            LabelColorCombinationType.RedOnMatteClear => (InkColor.Red, PaperColor.MatteClear),
            LabelColorCombinationType.BlueOnClear => (InkColor.Blue, PaperColor.Clear),
            LabelColorCombinationType.WhiteOnClear => (InkColor.White, PaperColor.ClearWhite),
            LabelColorCombinationType.BlackOnWhite => (InkColor.Black, PaperColor.White),
            LabelColorCombinationType.RedOnWhite => (InkColor.Red, PaperColor.White),
            LabelColorCombinationType.BlueOnWhite => (InkColor.Blue, PaperColor.White),
            LabelColorCombinationType.GoldOnBlack => (InkColor.Gold, PaperColor.Black),
            LabelColorCombinationType.WhiteOnBlack => (InkColor.White, PaperColor.Black),
            LabelColorCombinationType.BlackOnRed => (InkColor.Black, PaperColor.Red),
            LabelColorCombinationType.WhiteOnRed => (InkColor.White, PaperColor.RedWhite),
            LabelColorCombinationType.BlackOnBlue => (InkColor.Black, PaperColor.Blue),
            LabelColorCombinationType.WhiteOnBlue => (InkColor.White, PaperColor.BlueWhite),
            LabelColorCombinationType.BlackOnYellow => (InkColor.Black, PaperColor.Yellow),
            LabelColorCombinationType.BlackOnGreen => (InkColor.Black, PaperColor.Green),
            LabelColorCombinationType.WhiteOnGreen => (InkColor.White, PaperColor.Green),
            LabelColorCombinationType.BlackOnFluOrange => (InkColor.Black, PaperColor.FluorescentOrange),
            LabelColorCombinationType.BlackOnFluYellow => (InkColor.Black, PaperColor.FluorescentYellow),
            LabelColorCombinationType.BlueOnMatteClear => (InkColor.Blue, PaperColor.MatteClear),
            LabelColorCombinationType.GoldOnMatteClear => (InkColor.Gold, PaperColor.MatteClear),
            LabelColorCombinationType.WhiteOnMatteClear => (InkColor.White, PaperColor.MatteClear),
            LabelColorCombinationType.BlackOnMatteSilver => (InkColor.Black, PaperColor.MatteSilver),
            LabelColorCombinationType.WhiteOnSatinGold => (InkColor.White, PaperColor.SatinGold),
            LabelColorCombinationType.BlackOnSatinGold => (InkColor.Black, PaperColor.SatinGold),
            LabelColorCombinationType.GoldOnSatinSilver => (InkColor.Gold, PaperColor.SatinSilver),
            LabelColorCombinationType.WhiteOnLimeGreen => (InkColor.White, PaperColor.LimeGreen),
            LabelColorCombinationType.WhiteOnLightGray => (InkColor.White, PaperColor.LightGray),
            LabelColorCombinationType.WhiteOnBerryPink => (InkColor.White, PaperColor.BerryPink),
            LabelColorCombinationType.FabricBlueOnWhite => (InkColor.FabricBlue, PaperColor.White),
            LabelColorCombinationType.FabricBlueOnYellow => (InkColor.FabricBlue, PaperColor.FabricYellow),
            LabelColorCombinationType.FabricBlueOnPink => (InkColor.FabricBlue, PaperColor.Pink),
            LabelColorCombinationType.FabricBlueOnBlue => (InkColor.FabricBlue, PaperColor.FabricBlue),
            LabelColorCombinationType.FlexibleBlackOnWhite => (InkColor.Black, PaperColor.FlexibleWhite),
            LabelColorCombinationType.FlexibleBlackOnYellow => (InkColor.Black, PaperColor.FlexibleYellow),
            LabelColorCombinationType.RibbonGoldOnRed => (InkColor.Gold, PaperColor.SatinWineRed),
            LabelColorCombinationType.RibbonGoldOnDarkBlue => (InkColor.Gold, PaperColor.SatinNavyBlue),
            LabelColorCombinationType.RibbonGoldOnWhite => (InkColor.Gold, PaperColor.White),
            LabelColorCombinationType.RibbonGoldOnLightPink => (InkColor.Gold, PaperColor.Pink),
            LabelColorCombinationType.RibbonBlackOnWhite => (InkColor.Black, PaperColor.White),
            LabelColorCombinationType.RibbonGoldOnLightBlue => (InkColor.Gold, PaperColor.SatinLightBlue),
            LabelColorCombinationType.RibbonGoldOnBlack => (InkColor.Gold, PaperColor.Black),
            LabelColorCombinationType.RibbonGoldOnMintGreen => (InkColor.Gold, PaperColor.SatinMintGreen),
            LabelColorCombinationType.RibbonBlackOnSilver => (InkColor.Black, PaperColor.Silver),
            LabelColorCombinationType.BlackOnPastelPink => (InkColor.Black, PaperColor.Pink),
            LabelColorCombinationType.BlackOnPastelPurple => (InkColor.Black, PaperColor.PastelPurple),
            LabelColorCombinationType.BlackOnPremiumGold => (InkColor.Black, PaperColor.PremiumGold),
            LabelColorCombinationType.WhiteOnPremiumSilver => (InkColor.White, PaperColor.PremiumSilver),
            LabelColorCombinationType.StencilBlackOnStencilWhite => (InkColor.StencilBlack, PaperColor.StencilWhite),
            LabelColorCombinationType.BlackOnTubeWhite => (InkColor.Black, PaperColor.TubeWhite),
            LabelColorCombinationType.BlackOnTubeOthers => (InkColor.Black, PaperColor.TubeOthers),
            LabelColorCombinationType.BlackOnOthers => (InkColor.Black, PaperColor.Others),
            _ => (InkColor.Black, PaperColor.White)
        };
    }

    /// <summary>
    /// This multi-ink table is used only when the QL flag is set. It has a case for each of the
    /// eight types in the DK and DN lists. Anything else falls back to black on white with no
    /// second ink.
    /// </summary>
    private static (InkColor inkColor, InkColor? secondInkColor, PaperColor paperColor)
        GetMultiInkAndPaperColors(
            LabelColorCombinationType labelColorCombinationType)
    {
        return labelColorCombinationType switch
        {
            LabelColorCombinationType.BlackAndRedOnWhite => (InkColor.Black, InkColor.Red, PaperColor.White),
            LabelColorCombinationType.BlackOnWhite => (InkColor.Black, null, PaperColor.White),
            LabelColorCombinationType.BlackOnRed => (InkColor.Black, null, PaperColor.Red),
            LabelColorCombinationType.BlackOnOrange => (InkColor.Black, null, PaperColor.Orange),
            LabelColorCombinationType.BlackOnLimeGreen => (InkColor.Black, null, PaperColor.LimeGreen),
            LabelColorCombinationType.BlackOnPastelPurple => (InkColor.Black, null, PaperColor.PastelPurple),
            LabelColorCombinationType.BlackOnBlue => (InkColor.Black, null, PaperColor.Blue),
            LabelColorCombinationType.BlackOnYellow => (InkColor.Black, null, PaperColor.DNYellow),
            _ => (InkColor.Black, null, PaperColor.White)
        };
    }

    /// <summary>
    /// Returns the tag placed in parentheses after the paper name. The tag is what separates types
    /// whose ink and paper coincide, such as RibbonBlackOnWhite versus BlackOnWhite or
    /// RibbonGoldOnBlack versus GoldOnBlack, which would otherwise get identical names. It is
    /// consulted only on the non-QL path.
    /// </summary>
    private static string? GetDisplayLabelType(LabelColorCombinationType labelColorCombinationType)
    {
        return labelColorCombinationType switch
        {
            LabelColorCombinationType.BlackOnMatteClear or
                LabelColorCombinationType.RedOnMatteClear or
                LabelColorCombinationType.BlueOnMatteClear or
                LabelColorCombinationType.GoldOnMatteClear or
                LabelColorCombinationType.WhiteOnMatteClear => "Matte",
            LabelColorCombinationType.FabricBlueOnWhite or
                LabelColorCombinationType.FabricBlueOnYellow or
                LabelColorCombinationType.FabricBlueOnPink or
                LabelColorCombinationType.FabricBlueOnBlue => "Fabric",
            LabelColorCombinationType.FlexibleBlackOnWhite or
                LabelColorCombinationType.FlexibleBlackOnYellow => "Flexible",
            LabelColorCombinationType.RibbonGoldOnRed or
                LabelColorCombinationType.RibbonGoldOnDarkBlue or
                LabelColorCombinationType.RibbonGoldOnWhite or
                LabelColorCombinationType.RibbonGoldOnLightPink or
                LabelColorCombinationType.RibbonBlackOnWhite or
                LabelColorCombinationType.RibbonGoldOnLightBlue or
                LabelColorCombinationType.RibbonGoldOnBlack or
                LabelColorCombinationType.RibbonGoldOnMintGreen or
                LabelColorCombinationType.RibbonBlackOnSilver => "Ribbon",
            LabelColorCombinationType.BlackOnPremiumGold or
                LabelColorCombinationType.WhiteOnPremiumSilver => "Premium",
            LabelColorCombinationType.StencilBlackOnStencilWhite => "Stencil",
            _ => null
        };
    }
}
