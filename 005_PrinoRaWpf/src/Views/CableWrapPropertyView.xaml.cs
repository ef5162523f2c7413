/*
 * Code-behind for the cable wrap property panel. It only loads its XAML content and adds no
 * further behavior.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// CableWrapPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class CableWrapPropertyView : UserControl
    {
        public CableWrapPropertyView()
        {
            InitializeComponent();
        }
    }
}
