/*
 * Code-behind for the patch panel's inner property content. It only loads its XAML-defined layout
 * and has no other logic.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// PatchPanelPropertyContentView.xaml の相互作用ロジック
    /// </summary>
    public partial class PatchPanelPropertyContentView : UserControl
    {
        public PatchPanelPropertyContentView()
        {
            InitializeComponent();
        }
    }
}
