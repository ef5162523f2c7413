/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// ObjectSettingView.xaml の相互作用ロジック
/// </summary>
public partial class ObjectSettingView : UserControl
{
    public ObjectSettingView()
    {
        InitializeComponent();
    }
}
