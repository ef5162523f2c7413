/*
 * Code-behind for the merge field control, handling view details around its view model. It
 * forwards overlay clicks to OverlayClickCommand and numbers and captions the records grid. It
 * keeps the assignment list's selection visible and in step with a focused field combo box. It
 * lets the mouse wheel scroll the list rather than a closed combo box, and stretches the list's
 * last column to fill the width.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Shapes;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// MergeFieldView.xaml の相互作用ロジック
/// </summary>
public partial class MergeFieldView : UserControl
{
    public MergeFieldView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only a click on a Rectangle whose item is a MergeFieldOverlayItem, under a
    /// MergeFieldViewModel, runs the command and marks the event handled; other clicks keep
    /// routing.
    /// </summary>
    private void Overlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is System.Windows.Shapes.Rectangle rect)
        {
            if (rect.DataContext is MergeFieldOverlayItem overlayItem)
            {
                if (DataContext is MergeFieldViewModel vm)
                {
                    vm.OverlayClickCommand.Execute(overlayItem);
                    e.Handled = true;
                }
            }
        }
    }
    /// <summary>
    /// Row headers show one-based positions, so the first record is labeled 1.
    /// </summary>
    private void DatabaseRecords_LoadingRow(object sender, DataGridRowEventArgs e) => e.Row.Header = (e.Row.GetIndex() + 1).ToString();
    private void DatabaseRecords_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
        if (DataContext is MergeFieldViewModel vm)
        {
            // Generated headers default to the property name; when the bound table has a column of
            // that name its Caption is used instead, and a null table keeps the default.
            if (vm.DatabaseRecords.Value?.Columns.Contains(e.PropertyName) ?? false)
            {
                e.Column.Header = vm.DatabaseRecords.Value.Columns[e.PropertyName].Caption;
            }
        }
    }

    private void AssignmentListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ListView listView)
        {
            if (listView.SelectedItem is not null)
            {
                listView.ScrollIntoView(listView.SelectedItem);
            }
        }
    }

    /// <summary>
    /// Walks up the visual tree from the focused combo box to its ListViewItem and selects it, so
    /// the edited row becomes the selected row; if no item is found nothing changes.
    /// </summary>
    private void FieldComboBox_GotFocus(object sender, RoutedEventArgs e)
    {
        DependencyObject? parent = sender as DependencyObject;
        while (parent is not null && parent is not ListViewItem)
        {
            parent = VisualTreeHelper.GetParent(parent);
        }
        if (parent is ListViewItem item)
        {
            item.IsSelected = true;
        }
    }

    private void FieldComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is not ComboBox comboBox || comboBox.IsDropDownOpen)
        {
            return;
        }

        // With the drop-down closed, the wheel is swallowed here and re-raised as a MouseWheel
        // event on the visual parent, so scrolling moves the list instead of the combo box.
        e.Handled = true;

        if (VisualTreeHelper.GetParent(comboBox) is UIElement parentElement)
        {
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = comboBox
            };
            parentElement.RaiseEvent(eventArg);
        }
    }

    private void AssignmentListView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (sender is not ListView listView || listView.View is not GridView gridView)
        {
            return;
        }

        var columns = gridView.Columns;
        if (columns is null || columns.Count < 2)
        {
            return;
        }

        double totalWidth = 0;
        for (int i = 0; i < columns.Count - 1; i++)
        {
            totalWidth += columns[i].ActualWidth;
        }

        var scrollContentPresenter = listView.EnumerateChildControls<ScrollContentPresenter>().FirstOrDefault();
        if (scrollContentPresenter is null)
        {
            return;
        }

        // Example: columns of 120 and 80 in a 350 wide presenter give the last column 150; nothing
        // changes when the other columns already fill the width.
        var remainingWidth = scrollContentPresenter.ActualWidth - totalWidth;
        if (remainingWidth > 0)
        {
            columns[columns.Count - 1].Width = remainingWidth;
        }
    }
}
