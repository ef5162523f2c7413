/*
 * Code-behind for the cutline settings user control; it only loads its XAML layout and adds no
 * logic.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// CutlineSettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class CutlineSettingsView : UserControl
    {
        public CutlineSettingsView()
        {
            InitializeComponent();
        }
    }
}
