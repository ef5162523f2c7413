/*
 * Code-behind for the punch-down block property panel. It only loads the XAML-defined content and
 * adds no behavior.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// PunchDownBlockPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class PunchDownBlockPropertyView : UserControl
    {
        public PunchDownBlockPropertyView()
        {
            InitializeComponent();
        }
    }
}
