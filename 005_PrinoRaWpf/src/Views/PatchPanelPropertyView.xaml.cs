/*
 * Code-behind for the outer patch panel property panel. It only loads the XAML content and adds no
 * logic.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// PatchPanelPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class PatchPanelPropertyView : UserControl
    {
        public PatchPanelPropertyView()
        {
            InitializeComponent();
        }
    }
}
