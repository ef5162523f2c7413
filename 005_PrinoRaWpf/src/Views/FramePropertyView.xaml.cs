/*
 * Code-behind for the frame property panel. When a combo box drop-down closes, it hands focus back
 * to the view through its view model.
 */
using System;
using PrinoRa.Wpf;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// FramePropertyView.xaml の相互作用ロジック
/// </summary>
public partial class FramePropertyView : System.Windows.Controls.UserControl
{
    public FramePropertyView()
    {
        this.InitializeComponent();
    }

    private void ComboBox_DropDownClosed(object sender, EventArgs e)
    {
        // A DataContext that is not a FramePropertyViewModel leaves focus unchanged instead of
        // throwing.
        if (this.DataContext is FramePropertyViewModel vm)
        {
            vm.FocusView();
        }
    }
}
