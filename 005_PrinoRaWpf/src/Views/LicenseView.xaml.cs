/*
 * Code-behind for a license control that only builds its XAML-defined content.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// LicenseView.xaml の相互作用ロジック
/// </summary>
public partial class LicenseView : UserControl
{
    public LicenseView()
    {
        InitializeComponent();
    }
}
