/*
 * Code-behind for a mode selection window that, once loaded, hides its close button through
 * WindowUtil.HideCloseButton.
 */
using System.Windows;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// ModeSelectView.xaml の相互作用ロジック
/// </summary>
public partial class ModeSelectView : Window
{
    public ModeSelectView()
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        WindowUtil.HideCloseButton(this);
    }
}
