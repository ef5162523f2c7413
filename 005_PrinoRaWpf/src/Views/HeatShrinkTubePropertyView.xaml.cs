/*
 * Code-behind for the heat-shrink tube property panel. It only loads its XAML content and adds
 * nothing else.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// HeatShrinkTubePropertyView.xaml の相互作用ロジック
/// </summary>
public partial class HeatShrinkTubePropertyView : UserControl
{
    public HeatShrinkTubePropertyView()
    {
        this.InitializeComponent();
    }
}
