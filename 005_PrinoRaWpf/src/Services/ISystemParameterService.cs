/*
 * Contract for the primary screen size, 64-bit OS detection and the display scale factor.
 */
using System.Windows;

namespace PrinoRa.Wpf.Services;

public interface ISystemParameterService
{
    global::System.Windows.Size PrimaryScreenSize();

    bool Is64BitOS();

    double DisplayScale();
}
