/*
 * Lets a window's view model hold a settable, nullable Prism region manager.
 */
using Prism.Regions;

namespace PrinoRa.Wpf.ViewModels;
public interface IWindowViewModel
{
    IRegionManager? RegionManager { get; set; }
}
