/*
 * Code-behind for a user control whose Expander open and close handlers both ask a
 * LayoutPropertyViewModel data context to refocus its view; with any other data context they do
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

public partial class LayoutPropertyView : UserControl
{
    public LayoutPropertyView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Expanderが開いた時のイベント
    /// </summary>
    private void ExpanderHasExpanded(object sender, RoutedEventArgs args)
    {
        (DataContext as LayoutPropertyViewModel)?.FocusView();
    }

    /// <summary>
    /// Expanderが閉まった時のイベント
    /// </summary>
    private void ExpanderHasCollapsed(object sender, RoutedEventArgs args)
    {
        (DataContext as LayoutPropertyViewModel)?.FocusView();
    }
}
