/*
 * Exposes region names in two-letter, lowercase two-letter and three-letter Windows forms.
 */
namespace PrinoRa.Wpf.Services;
public interface IRegionInfoService
{
    string TwoLetterISOLanguageName { get; }
    string TwoLetterISOLanguageNameLower { get; }
    string ThreeLetterWindowsRegionName { get; }
}
