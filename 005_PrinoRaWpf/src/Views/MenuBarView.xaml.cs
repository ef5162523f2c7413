using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// MenuBarView.xaml の相互作用ロジック
/// </summary>
public partial class MenuBarView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML menu content.
    /// </summary>
    public MenuBarView()
    {
        InitializeComponent();
    }
}
