/*
 * Code-behind for a user control that sets the view model's PreviewValueChanging flag while a
 * slider is pressed by key or left mouse button, and clears it on release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

public partial class ImagePropertyView : UserControl
{
    public ImagePropertyView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Null when DataContext is unset or of another type; the handlers use it with !, so they need
    /// an ImagePropertyViewModel as DataContext.
    /// </summary>
    private ImagePropertyViewModel? ViewModel => DataContext as ImagePropertyViewModel;

    private void Slider_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        ViewModel!.PreviewValueChanging = true;
    }

    private void Slider_PreviewKeyUp(object sender, KeyEventArgs e)
    {
        ViewModel!.PreviewValueChanging = false;
    }

    private void Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        ViewModel!.PreviewValueChanging = true;
    }

    private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        ViewModel!.PreviewValueChanging = false;
    }
}
