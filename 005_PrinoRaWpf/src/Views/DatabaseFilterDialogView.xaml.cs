/*
 * Code-behind for the database filter dialog control; it only loads its XAML layout and adds no
 * logic.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// DatabaseFilterDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class DatabaseFilterDialogView : UserControl
    {
        public DatabaseFilterDialogView()
        {
            InitializeComponent();
        }
    }
}
