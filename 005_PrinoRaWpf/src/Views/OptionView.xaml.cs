/*
 * Code-behind for the options page. On load it indexes the page's labels through OptionSearch and
 * hands them to the view model, and it drives the search popup from the keyboard and mouse.
 * Picking a result resolves its stored names with FindName, expands the tree down to the target
 * node, selects that node and its tab, then clears the search. The tree handlers keep the
 * selection on a leaf node, remembered in _lastSelectedItem, and let a click on a branch toggle
 * its expansion.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrinoRa.Wpf.Resources.Controls;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// OptionView.xaml の相互作用ロジック
/// </summary>
public partial class OptionView : UserControl
{
    private TreeViewItem? _lastSelectedItem;

    public OptionView()
    {
        InitializeComponent();

        Loaded += OptionView_Loaded;
    }

    /// <summary>
    /// Runs on every Loaded event and does nothing unless DataContext is already an
    /// OptionViewModel, so the search list is filled only if the view model is set before the
    /// control loads.
    /// </summary>
    private void OptionView_Loaded(object? sender, RoutedEventArgs e)
    {
        if (this.DataContext is not OptionViewModel vm)
        {
            return;
        }

        IReadOnlyList<PrinoRa.Wpf.Model.OptionSearchItem> items = OptionSearch.Collect(this);
        vm.SetAllSearchItems(items);
    }

    private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
    {
        if (_lastSelectedItem is not null)
        {
            _lastSelectedItem.IsSelected = true;
        }
    }

    /// <summary>
    /// Selecting a branch records nothing and then reselects the remembered leaf, so clicks on
    /// group nodes do not change the shown page.
    /// </summary>
    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        if (e.NewValue is TreeViewItem selectedItem && !selectedItem.HasItems)
        {
            _lastSelectedItem = selectedItem;
        }

        // Nothing is re-selected if the first selection is a branch before any leaf has been selected.
        if (_lastSelectedItem is not null)
        {
            _lastSelectedItem.IsSelected = true;
        }
    }

    private void TreeViewItem_MouseUp(object sender, MouseButtonEventArgs e)
    {
        if (e.Source is TreeViewItem item && item.HasItems)
        {
            item.IsExpanded = !item.IsExpanded;
        }
    }

    private void SearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Down:
            case Key.Up:
                if (SearchListBox.Items.Count > 0)
                {
                    MoveSearchSelection(e.Key == Key.Down ? 1 : -1);
                    e.Handled = true;
                }
                break;
            case Key.Enter:
                if (this.DataContext is OptionViewModel v1
                    && v1.IsSearchPopupOpen.Value
                    && SearchListBox.SelectedItem is PrinoRa.Wpf.Model.OptionSearchItem picked)
                {
                    CommitSearchSelection(picked);
                    e.Handled = true;
                }
                break;
            case Key.Escape:
                if (this.DataContext is OptionViewModel v2 && v2.IsSearchPopupOpen.Value)
                {
                    v2.ClearSearch();
                    e.Handled = true;
                }
                break;
        }
    }

    /// <summary>
    /// Clamps rather than wraps. With 5 items and index 4, Down gives 5, which is clamped to 4.
    /// With nothing selected (-1), Up gives -2, which is clamped to 0.
    /// </summary>
    private void MoveSearchSelection(int delta)
    {
        int count = SearchListBox.Items.Count;
        int idx = SearchListBox.SelectedIndex + delta;
        if (idx < 0)
        {
            idx = 0;
        }
        else if (idx >= count)
        {
            idx = count - 1;
        }
        SearchListBox.SelectedIndex = idx;
        SearchListBox.ScrollIntoView(SearchListBox.SelectedItem);
    }

    private void SearchListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var item = ItemsControl.ContainerFromElement(SearchListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
        if (item is not null)
        {
            if (item.DataContext is PrinoRa.Wpf.Model.OptionSearchItem picked)
            {
                CommitSearchSelection(picked);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Does nothing if the name no longer resolves to a TreeViewItem. Ancestors are expanded first
    /// so the selected node is visible, and selecting it raises SelectedItemChanged, which stores
    /// it as the last leaf when it has no children.
    /// </summary>
    private void CommitSearchSelection(PrinoRa.Wpf.Model.OptionSearchItem item)
    {
        if (FindName(item.TargetName) is not TreeViewItem target)
        {
            return;
        }
        ExpandAncestors(target);
        target.IsSelected = true;

        if (!string.IsNullOrEmpty(item.TabItemName)
            && FindName(item.TabItemName) is TabItem tab)
        {
            tab.IsSelected = true;
        }

        if (this.DataContext is OptionViewModel vm)
        {
            vm.ClearSearch();
        }
    }

    private static void ExpandAncestors(TreeViewItem node)
    {
        DependencyObject? parent = LogicalTreeHelper.GetParent(node);
        while (parent is TreeViewItem pivot)
        {
            pivot.IsExpanded = true;
            parent = LogicalTreeHelper.GetParent(pivot);
        }
    }
}
