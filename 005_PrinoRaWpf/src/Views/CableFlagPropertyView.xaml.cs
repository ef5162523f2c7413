/*
 * Code-behind for the cable flag property panel. It only loads the XAML-defined content and adds
 * no logic of its own.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// CableFlagPropertyView.xaml の相互作用ロジック
/// </summary>
public partial class CableFlagPropertyView : UserControl
{
    public CableFlagPropertyView()
    {
        this.InitializeComponent();
    }
}
