/*
 * Code-behind for the cell property panel. When a combo box drop-down closes, it asks the panel's
 * view model to move focus back to the view.
 */
using System;
using System.Windows.Controls;
using PrinoRa.Wpf;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// CellPropertyView.xaml の相互作用ロジック
/// </summary>
public partial class CellPropertyView : UserControl
{
    public CellPropertyView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// This requires the DataContext to be a CellPropertyViewModel; any other value makes the
    /// as-cast null, and the call then throws.
    /// </summary>
    private void ComboBox_DropDownClosed(object sender, EventArgs e)
    {
        (this.DataContext as CellPropertyViewModel)!.FocusView();
    }
}
