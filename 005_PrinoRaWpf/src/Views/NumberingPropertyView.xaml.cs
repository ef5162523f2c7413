/*
 * Code-behind for a user control whose Expander open and close handlers both ask a
 * TextPropertyViewModel data context to refocus its view; with any other data context they do
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

public partial class NumberingPropertyView : UserControl
{
    public NumberingPropertyView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Expanderが開いた時のイベント
    /// </summary>
    private void ExpanderHasExpanded(object sender, RoutedEventArgs args)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }

    /// <summary>
    /// Expanderが閉まった時のイベント
    /// </summary>
    private void ExpanderHasCollapsed(object sender, RoutedEventArgs args)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }
}
