/*
 * Formats values for log records: it tidies media names, strips the version prefix and maps print
 * resolutions to display labels.
 */
using System.Text.RegularExpressions;
using PrinoRa.Wpf.Model.DisplayModel;

namespace PrinoRa.Wpf.Utils;

public static class LogDataUtil
{
    private static readonly string LogVersionPrefix = "B-First_Software_Log_";

    /// <summary>
    ///     Remove space for media name
    /// </summary>
    /// <param name="mediaName">Media name</param>
    /// <returns></returns>
    public static string RemoveSpaceForMediaName(string mediaName)
    {
        // Only a space directly after a digit is removed, so "12 mm" becomes "12mm".
        var patternPattern = "([0-9]) mm";
        var replacePattern = "$1mm";
        return Regex.Replace(mediaName, patternPattern, replacePattern);
    }

    /// <summary>
    ///     Extract log version
    /// </summary>
    /// <param name="param">Version param</param>
    /// <returns> Return log's version</returns>
    public static string ExtractLogVersion(string param)
    {
        // The prefix is removed wherever it occurs, not only at the start.
        return param.Replace(LogVersionPrefix, "");
    }

    public static string ConvertPrintQualityToLogData(PrintResolution resolution)
    {
        // Resolution types that are not listed fall back to "Standard".
        var printQuality = resolution.Type switch
        {
            ResolutionType.HighSpeed => "High Speed",
            ResolutionType.Standard => "Standard",
            ResolutionType.HighResolution => "High Resolution",
            _ => "Standard"
        };
        return printQuality;
    }
}
