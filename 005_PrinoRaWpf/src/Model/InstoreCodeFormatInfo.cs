/*
 * Plain data shapes: a string-keyed map to lists of formats, each format holding a name, a list of
 * project details and two flags. Each project holds a name, a digit count and two strings that
 * default to empty.
 */
using System.Collections.Generic;

namespace PrinoRa.Wpf.Model;

public class InstoreCodeFormatInfo
{
    /// <summary>
    /// Not initialized, so this stays null until assigned.
    /// </summary>
    public Dictionary<string, List<FormatDetail>> InstoreCodeFormatInfos { get; set; }
}

public class FormatDetail(
    string formatName,
    List<ProjectDetail> projects,
    bool isPriceCheckCodeChecked,
    bool isCheckCodeChecked)
{
    public string FormatName { get; } = formatName;
    /// <summary>
    /// The only settable member of the format, so its project list can be replaced after
    /// construction.
    /// </summary>
    public List<ProjectDetail> Projects { get; set; } = projects;
    public bool IsPriceCheckCodeChecked { get; } = isPriceCheckCodeChecked;
    public bool IsCheckCodeChecked { get; } = isCheckCodeChecked;
}

public class ProjectDetail(
    string name,
    uint digitCount,
    string inputMethod = "",
    string data = "")
{
    public string Name { get; } = name;
    public uint DigitCount { get; } = digitCount;
    public string InputMethod { get; } = inputMethod;
    public string Data { get; } = data;
}
