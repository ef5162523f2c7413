/*
 * User control whose code-behind only loads its XAML layout and adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// TaxPriceView.xaml の相互作用ロジック
    /// </summary>
    public partial class TaxPriceView : UserControl
    {
        public TaxPriceView()
        {
            InitializeComponent();
        }
    }
}
