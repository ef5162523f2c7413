/*
 * Code-behind for a user control whose content is defined only in XAML.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// UnselectedView.xaml の相互作用ロジック
/// </summary>
public partial class UnselectedView : UserControl
{
    public UnselectedView()
    {
        InitializeComponent();
    }
}
