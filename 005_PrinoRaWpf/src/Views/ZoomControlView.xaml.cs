/*
 * Code-behind for a zoom control whose button click and scale drop-down closing both return focus
 * to the main view through MainViewModel.FocusView. When the DataContext is not a MainViewModel,
 * both handlers do nothing.
 */
using PrinoRa.Wpf.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// ZoomControlView.xaml の相互作用ロジック
    /// </summary>
    public partial class ZoomControlView : UserControl
    {
        public ZoomControlView()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MainViewModel)?.FocusView();
        }

        void ScaleList_DropDownClosed(object sender, EventArgs e)
        {
            (DataContext as MainViewModel)?.FocusView();
        }

    }
}
