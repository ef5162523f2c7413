/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// UserDefinedInstoreCodeView.xaml の相互作用ロジック
    /// </summary>
    public partial class UserDefinedInstoreCodeView : UserControl
    {
        public UserDefinedInstoreCodeView()
        {
            InitializeComponent();
        }
    }
}
