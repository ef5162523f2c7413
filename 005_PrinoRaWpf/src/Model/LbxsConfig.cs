namespace PrinoRa.Wpf.Model;

/// <summary>
/// The config.json of an lbxs bundle: the file names, inside the bundle's folder, of the label and
/// of its optional CSV data.
/// </summary>
public class LbxsConfig
{
    public string CurrentLbx { get; set; } = string.Empty;

    public string CurrentCsv { get; set; } = string.Empty;
}
