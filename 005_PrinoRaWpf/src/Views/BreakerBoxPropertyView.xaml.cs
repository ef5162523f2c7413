/*
 * Code-behind for the breaker-box property view; its only work is loading the view's XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// BreakerBoxPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class BreakerBoxPropertyView : System.Windows.Controls.UserControl
    {
        public BreakerBoxPropertyView()
        {
            InitializeComponent();
        }
    }
}
