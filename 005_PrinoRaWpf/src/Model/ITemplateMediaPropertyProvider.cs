/*
 * Looks up a template's media color name and a purchase link for a named medium.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model;

public interface ITemplateMediaPropertyProvider
{
    string GetMediaColorName(ILbx lbx);

    string GetBuyLabelUrl(ILbx lbx, string mmMediaName);
}
