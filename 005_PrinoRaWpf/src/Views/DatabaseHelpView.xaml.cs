/*
 * Code-behind for the database help user control; it only loads its XAML layout and adds no logic.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// DatabaseHelpView.xaml の相互作用ロジック
    /// </summary>
    public partial class DatabaseHelpView : UserControl
    {
        public DatabaseHelpView()
        {
            InitializeComponent();
        }
    }
}
