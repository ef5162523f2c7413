using System.Globalization;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// The UI culture is the one the start-up set on the string resources, else the thread's UI
/// culture.
/// </summary>
public class CultureInfoService : ICultureInfoService
{
    private static CultureInfo UICulture => Properties.Resx.Resource.Culture ?? CultureInfo.CurrentUICulture;

    public string TwoLetterISOLanguageName => UICulture.TwoLetterISOLanguageName;

    public string TwoLetterISOLanguageNameLower => TwoLetterISOLanguageName.ToLowerInvariant();

    public string ThreeLetterWindowsLanguageName => UICulture.ThreeLetterWindowsLanguageName;

    public bool IsLanguageJa() => TwoLetterISOLanguageName == "ja";
}
