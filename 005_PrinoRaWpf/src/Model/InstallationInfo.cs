/*
 * Plain holder for two nullable version strings, both null until assigned.
 */
namespace PrinoRa.Wpf.Model;

public class InstallationInfo
{
    public string? EulaUserAgreedAppVersion { get; set; }
    public string? ModeSelectedAppVersion { get; set; }
}
