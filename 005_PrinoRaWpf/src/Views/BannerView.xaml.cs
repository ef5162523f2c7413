/*
 * Code-behind that does nothing beyond building the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class BannerView : UserControl {
    public BannerView() {
        InitializeComponent();
    }
}
