/*
 * Turns ink or paper color identifiers, or a raw RGB value, into LabelColor entries made of an id,
 * a display name and an RGB color. The id-based paths look up PtemctService data, take the name
 * from the data's own ColorId rather than from the requested value, and build the color from its
 * R, G and B bytes. The RGB path first asks MediaColorService for a matching named media color. On
 * a match it reroutes through the id-based paths by parsing that name into the ink or paper enum;
 * otherwise it wraps the input color with id 0.
 */
using System.Drawing;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Utils;
using Color = System.Drawing.Color;

namespace PrinoRa.Wpf.Model;

public static class LabelColorGenerator
{
    /// <summary>
    /// Returns null when the service has no entry for the given ink value; the name is chosen from
    /// the looked-up ColorId, so several ink kinds share one name, e.g. StencilBlack yields
    /// "Black".
    /// </summary>
    public static LabelColor? GenerateInkColor(InkColor inkColor)
    {
        PtemctData? data = PtemctService.GetPtInkData((int)inkColor);
        if (data is null) { return null; }

        string colorName = GetInkColorName((InkColor)data.ColorId);

        return GenerateLabelColor(data, colorName);
    }

    /// <summary>
    /// Works like GenerateInkColor for paper; e.g. a looked-up ColorId of RedWhite yields the name
    /// "Red".
    /// </summary>
    public static LabelColor? GeneratePaperColor(PaperColor paperColor)
    {
        PtemctData? data = PtemctService.GetPtPaperData((int)paperColor);
        if (data is null) { return null; }

        string colorName = GetPaperColorName((PaperColor)data.ColorId);
        return GenerateLabelColor(data, colorName);
    }

    /// <summary>
    /// isInkColor selects the ink or paper table for the name lookup and also decides which enum
    /// that name is parsed into.
    /// </summary>
    public static LabelColor GenerateInkAndPaperColor(Color color, bool isInkColor)
    {
        string? mediaColorName = MediaColorService.GetMeidaColorName(color, isInkColor);
        if (mediaColorName is not null)
        {
            if (isInkColor is false)
            {
                // A matched name is parsed into PaperColor and resolved through the service, so
                // the returned id and RGB come from PtemctService data rather than from the input
                // color.
                return GeneratePaperColor(mediaColorName.ToEnumOrZero<PaperColor>())!;
            }

            return GenerateInkColor(mediaColorName.ToEnumOrZero<InkColor>())!;
        }
        // No table entry has exactly these R, G and B values, so the input color is kept as it is,
        // with id 0 and Color.Name as its label.
        return new LabelColor(0, color.Name, color);
    }

    private static LabelColor GenerateLabelColor(PtemctData data, string name)
    {
        int id = data.ColorId;
        // Only R, G and B are passed, so FromArgb makes the color fully opaque.
        Color rgbColor = Color.FromArgb(data.ColorR, data.ColorG, data.ColorB);

        return new LabelColor(id, name, rgbColor);
    }

    /// <summary>
    /// Folds several ink variants into one display name; values outside the listed cases give null.
    /// </summary>
    private static string? GetInkColorName(InkColor color)
    {
        return color switch
        {
            InkColor.Others or InkColor.Black or InkColor.CleaningBlack or InkColor.StencilBlack or InkColor.Incompatible => "Black",
            InkColor.Blue or InkColor.FabricBlue => "Blue",
            InkColor.White => "White",
            InkColor.Red => "Red",
            InkColor.Gold => "Gold",
            _ => null,
        };
    }

    /// <summary>
    /// Groups paper variants under a shared display name, e.g. ClearWhite and MatteClear both give
    /// "Clear" and SatinNavyBlue gives "Navy Blue"; unlisted values give null.
    /// </summary>
    private static string? GetPaperColorName(PaperColor color)
    {
        return color switch
        {
            PaperColor.White or PaperColor.Others or PaperColor.PremiumOthers or PaperColor.MaskingOthers or PaperColor.MatteWhite or PaperColor.TubeWhite or PaperColor.TubeOthers or PaperColor.SelfWhite or PaperColor.FlexibleWhite or PaperColor.CleaningWhite or PaperColor.StencilWhite or PaperColor.Incompatible => "White",
            PaperColor.Clear or PaperColor.ClearWhite or PaperColor.MatteClear => "Clear",
            PaperColor.Red or PaperColor.RedWhite => "Red",
            PaperColor.Blue or PaperColor.BlueWhite or PaperColor.FabricBlue => "Blue",
            PaperColor.Yellow or PaperColor.FabricYellow or PaperColor.FlexibleYellow => "Yellow",
            PaperColor.Green => "Green",
            PaperColor.Black => "Black",
            PaperColor.PremiumGold => "Gold",
            PaperColor.PremiumSilver or PaperColor.Silver => "Silver",
            PaperColor.MatteSilver => "Matte Silver",
            PaperColor.SatinGold => "Satin Gold",
            PaperColor.SatinSilver => "Satin Silver",
            PaperColor.PastelPurple => "Pastel Purple",
            PaperColor.FluorescentOrange => "Fluorescent Orange",
            PaperColor.FluorescentYellow => "Fluorescent Yellow",
            PaperColor.BerryPink => "Berry Pink",
            PaperColor.LightGray => "Light Gray",
            PaperColor.LimeGreen => "Lime Green",
            PaperColor.SatinNavyBlue => "Navy Blue",
            PaperColor.SatinWineRed => "Wine Red",
            PaperColor.SatinLightBlue => "Light Blue",
            PaperColor.SatinMintGreen => "Mint Green",
            PaperColor.Pink => "Pink",
            PaperColor.Orange => "Orange",
            PaperColor.DNYellow => "DNYellow",
            _ => null,
        };
    }
}
