/*
 * Provides media information for a layout. GetMediaColorName turns the sheet's mono ink and paper
 * colors into the display name of a supported color pair, returning null at any failed step.
 * GetBuyLabelUrl passes the layout, media name and the region and culture language codes to
 * UrlUtil.
 */
using LibLbx;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using System.Drawing;
using System.Linq;


namespace PrinoRa.Wpf.Model;

public class TemplateMediaPropertyProvider : ITemplateMediaPropertyProvider
{
    private readonly IRegionInfoService _regionInfoService;
    private readonly ICultureInfoService _cultureInfoService;
    private readonly IPrinterInfoProvider _printerInfoProvider;

    public TemplateMediaPropertyProvider(IRegionInfoService regionService, ICultureInfoService cultureService, IPrinterInfoProvider printerInfoProvider)
    {
        _regionInfoService = regionService;
        _cultureInfoService = cultureService;
        _printerInfoProvider = printerInfoProvider;
    }

    public string? GetMediaColorName(ILbx lbx)
    {
        var sheet = lbx.GetLayoutSheet();
        Color inkRgb = sheet.MonoInkColor;
        Color paperRgb = sheet.MonoPaperColor;

        var ptInkData = PtemctService.GetPtInkData(inkRgb);
        // An ink color that is not recognized, or that is classed as Others, yields no name.
        if (ptInkData is null || ptInkData.Option == PtemctOption.Others)
        {
            return null;
        }

        var ptPaperData = PtemctService.GetPtPaperData(paperRgb);
        if (ptPaperData is null || ptPaperData.Option == PtemctOption.Others)
        {
            return null;
        }

        
        // Searches the color pairs supported for this media id and printer model. Both ink and
        // paper must match by IsSameColor, and the first matching pair wins.
        var color =  LabelColorCombinationService.GetSupportedColorList(sheet.MediaId, lbx.CurrentModelName)
                    .FirstOrDefault(
                        x => PtemctService.IsSameColor(x.InkColor.Color, inkRgb)
                                           && PtemctService.IsSameColor(x.PaperColor.Color, paperRgb) );
        if(color == null) return null;

        return color.DisplayName;
    }

    /// <summary>
    /// Buy Labels 用のURLを返す
    /// </summary>
    /// <param name="mmMediaName">mmベースの値付きMediaName</param>
    /// <returns>URLを示すstring（NULL返却はありうる）</returns>
    public string? GetBuyLabelUrl(ILbx lbx, string mmMediaName) =>
        UrlUtil.GetBuyLabelUrl(
            lbx,
            mmMediaName,
            _regionInfoService.TwoLetterISOLanguageNameLower,
            _cultureInfoService.TwoLetterISOLanguageNameLower);
}
