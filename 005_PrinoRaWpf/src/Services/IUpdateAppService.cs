/*
 * Contract for checking whether an update is needed and installing it, with an optional owner
 * window.
 */
using System.Windows;

namespace PrinoRa.Wpf.Services;

public interface IUpdateAppService
{
    Task CheckAndInstallIfRequired(
        bool fromStartup, // 再起動/起動時はfromStartup=true
        Window? owner = null);
}
