/*
 * Exposes language names in two-letter, lowercase two-letter and three-letter Windows forms, plus
 * a Japanese-language check.
 */
namespace PrinoRa.Wpf.Services;
public interface ICultureInfoService
{
    string TwoLetterISOLanguageName { get; }
    string TwoLetterISOLanguageNameLower { get; }
    string ThreeLetterWindowsLanguageName { get; }
    bool IsLanguageJa();
}
