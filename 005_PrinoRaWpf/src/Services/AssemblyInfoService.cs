using System.IO;
using System.Reflection;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// Reads the names, version and copyright from the application's own assembly attributes.
/// </summary>
public class AssemblyInfoService : IAssemblyInfoService
{
    private readonly Assembly _assembly = typeof(AssemblyInfoService).Assembly;

    public string AssemblyName => _assembly.GetName().Name + ".exe";

    /// <summary>
    /// Four parts, e.g. "6.0.0.0".
    /// </summary>
    public string AssemblyVersion => _assembly.GetName().Version?.ToString() ?? "0.0.0.0";

    public string AssemblyCopyright => _assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? "";

    public string ProductName => _assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? _assembly.GetName().Name;

    public string ProductNameVersion => $"{ProductName} {AssemblyVersion}";

    public string AppName => _assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? _assembly.GetName().Name;

    public string AppNameVersion => $"{AppName} {AssemblyVersion}";

    /// <summary>
    /// The name the label engine writes into the labels it saves, e.g. "App 6.0.0.0 Windows".
    /// </summary>
    public string AppNameVersionOS => $"{AppNameVersion} Windows";

    /// <summary>
    /// The folder the application file is in; null when the assembly has no file location
    /// (e.g. a single-file bundle).
    /// </summary>
    public string AppLocation => Path.GetDirectoryName(_assembly.Location);
}
