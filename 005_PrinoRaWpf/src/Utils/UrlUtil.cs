/*
 * Builds support, buy-label and help URLs by filling fixed format strings. The support link adds
 * an OS token made from the version reported by RtlGetVersion, plus server and 64-bit markers. The
 * buy-label link combines the current model, a normalised media size, and a colour and media type.
 * The colour and type come from looking up the layout sheet's ink and paper colours through
 * PtemctService. When either lookup is null, they fall back to BlackOnWhite and Normal.
 */
using System.Runtime.InteropServices;
using LibLbx;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Utils;

public static class UrlUtil
{
    /// <summary>
    /// Only dwOSVersionInfoSize is set from managed code. The remaining fields are written by
    /// RtlGetVersion through the ref parameter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct OSVERSIONINFOEX
    {
        public uint dwOSVersionInfoSize;
        public readonly uint dwMajorVersion;
        public readonly uint dwMinorVersion;
        public readonly uint dwBuildNumber;
        public readonly uint dwPlatformId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public readonly string szCSDVersion;

        public readonly short wServicePackMajor;
        public readonly short wServicePackMinor;
        public readonly short wSuiteMask;
        public readonly byte ProductType;
        public readonly byte Reserved;
    }

    [DllImport("ntdll.dll", SetLastError = true)]
    private static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

    [DllImport("shlwapi.dll", EntryPoint = "#437", SetLastError = true)]
    private static extern bool IsOS(int os);

    private const int OS_ANYSERVER = 29;

    private static bool IsWindowsServer()
    {
        return IsOS(OS_ANYSERVER);
    }

    private static string GetOsVersionString()
    {
        var versionInfo = new OSVERSIONINFOEX
        {
            dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OSVERSIONINFOEX))
        };

        // The returned status is discarded, so the token is built from whatever the struct holds
        // after the call.
        _ = RtlGetVersion(ref versionInfo);

        // For example, major 10 and minor 0 on a 64-bit workstation give W10_0_x64, and on a
        // 64-bit server they give W10_0_Server_x64.
        return
            $"W{versionInfo.dwMajorVersion}_{versionInfo.dwMinorVersion}{(IsWindowsServer() ? "_Server" : "")}{(Environment.Is64BitOperatingSystem ? "_x64" : "")}";
    }

    private const string SupportUrlFormat
            = "https://update.vendor.example/solutions/download.aspx?model={0}&country={1}&gengo={2}&os={3}&c=0&m=0&y=0&k=0";

    public static string GetSupportUrl(string modelId, string country, string lang)
    {
        return string.Format(SupportUrlFormat, modelId, country, lang, GetOsVersionString());
    }

    private const string BuyLabelUrlFormat
            = "https://update.vendor.example/device/redirect.aspx?redirecttype=1&country={0}&lang={1}&app={2}&model={3}&os={4}&media_size={5}&media_color={6}&media_type={7}";
    /// <summary>
    /// Only these comment values pass through as the media type. Any other ink or paper comment
    /// leads to Normal.
    /// </summary>
    private static readonly String[] MediaTypeListForBuyLabel = { "Normal", "Fabric", "Tube", "SelfLaminated", "Flexible", "Stencil", "Satin", "Premium", "Masking" };

    public static string GetBuyLabelUrl(ILbx lbx, string mmMediaName, string country, string lang)
    {
        var app = "PTE6";
        // Removes every occurrence of a fixed vendor prefix plus its trailing space from the model
        // name.
        var model = lbx.CurrentModelName.Replace("Brother ", "");
        var os = "OS";
        var mediaSize = ConvertMediaNameForBuyLabel(mmMediaName);
        var ink = lbx.GetLayoutSheet().MonoInkColor;
        var paper = lbx.GetLayoutSheet().MonoPaperColor;
        var ptemctInk = PtemctService.GetPtInkData(ink);
        var ptemctPaper = PtemctService.GetPtPaperData(paper);
        var mediaColor = GetMediaColorForBuyLabel(ptemctInk, ptemctPaper);
        var mediaType = GetMediaTypeForBuyLabel(ptemctInk, ptemctPaper);
        return string.Format(BuyLabelUrlFormat, country, lang, app, model, os, mediaSize, mediaColor, mediaType);
    }

    public static string GetHelpUrl(string uiCulture, bool isStaging = false)
    {
        var releaseBaseUrl = "https://download.vendor.example";
        var stagingBaseUrl = "https://preview.www.vendor.example";

        var format = "{0}/pub/com/p-touch6-help/{1}/index.html";
        var baseUrl = isStaging ? stagingBaseUrl : releaseBaseUrl;
        // A null or empty culture falls back to en-US, so the path never has an empty segment.
        uiCulture = string.IsNullOrEmpty(uiCulture) ? "en-US" : uiCulture;

        return string.Format(format, baseUrl, uiCulture);
    }

    private static string ConvertMediaNameForBuyLabel(string mmMediaName)
    {
        var ret = mmMediaName;
        // Names shorter than three characters skip the suffix test, because Substring would
        // otherwise get a negative index.
        var index = ret.Length - 3;

        if (index < 0)
        {
            return ret.Replace(" ", "");
        }

        // A trailing "x 2", "x 3" or "x 4" is dropped before spaces are removed. For example, "12
        // mm x 2" gives index 6, becomes "12 mm " and ends as "12mm".
        if (ret.Substring(index) is "x 2" or "x 3" or "x 4")
        {
            ret = ret.Substring(0, index);
        }

        return ret.Replace(" ", "");
    }

    private static string GetMediaColorForBuyLabel(PtemctData? ptemctInk, PtemctData? ptemctPaper)
    {
        if (ptemctInk == null || ptemctPaper == null)
        {
            return "BlackOnWhite";
        }

        // For example, ink colour Black on paper colour Light Blue gives BlackOnLightBlue once
        // spaces are stripped.
        return $"{ptemctInk.ColorName}On{ptemctPaper.ColorName}".Replace(" ", "");
    }

    private static string GetMediaTypeForBuyLabel(PtemctData? ptemctInk, PtemctData? ptemctPaper)
    {
        if (ptemctInk == null || ptemctPaper == null)
        {
            return "Normal";
        }

        // The ink comment is checked first, so it wins when both comments are listed types.
        if (MediaTypeListForBuyLabel.Contains(ptemctInk.Comment))
        {
            return ptemctInk.Comment;
        }

        if (MediaTypeListForBuyLabel.Contains(ptemctPaper.Comment))
        {
            return ptemctPaper.Comment;
        }

        return "Normal";
    }
}
