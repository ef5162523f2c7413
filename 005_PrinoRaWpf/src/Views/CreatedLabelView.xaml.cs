/*
 * Code-behind for a list of created labels grouped by type, kept in step with a separate category
 * list. Picking a category, by click or when the view model raises its update event, selects and
 * focuses that group's first item and scrolls the group header to the top. Scrolling the list by
 * hand does the reverse and selects the category of the topmost visible item. A flag set on a
 * category click makes the next scroll event be ignored, so the two directions do not undo each
 * other. Thumbnails are requested and released as item hosts load, unload or change data, and as
 * the list is shown or hidden.
 */
using Microsoft.Extensions.DependencyInjection;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// CreatedLabelView.xaml の相互作用ロジック
    /// </summary>
    public partial class CreatedLabelView : UserControl
    {
        /// <summary>
        /// Set by a category click so the scroll this view causes itself is not read back as a
        /// manual scroll; the next ScrollChanged clears it.
        /// </summary>
        private bool categoryClicked = false;
        public CreatedLabelView()
        {
            InitializeComponent();
            ViewModel.CreatedLabelUpdated += CreatedLabelUpdated;
        }


        /// <summary>
        /// Null until the DataContext is a CreatedLabelViewModel, so callers use either ?. or !
        /// depending on whether they assume it is set.
        /// </summary>
        private CreatedLabelViewModel? ViewModel => DataContext as CreatedLabelViewModel;

        private void CreatedLabelUpdated(object? sender, EventArgs e)
        {
            // Invoke runs the body on the UI thread and waits for it, since the lists and their
            // containers may only be touched there.
            Dispatcher.Invoke(() =>
            {
                if (labelTypeList.SelectedIndex > -1 &&
                    labelTypeList.SelectedIndex < labelTypeList.Items.Count)
                {
                    var groupName = labelTypeList.SelectedItem.ToString()!;
                    var firstItemOfGroup = ViewModel!.CreatedLbxFileList
                        .FirstOrDefault(file => file.CreatedLbxTypeName == groupName);

                    // When the group has no items, this sets the selection to null and the scroll
                    // is skipped.
                    ViewModel.LabelSelectedItem.Value = firstItemOfGroup;
                    if (firstItemOfGroup != null)
                    {
                        ScrollGroupToTop(firstItemOfGroup, groupName);
                    }
                    // Focus goes to the list first and then to the item's container, which is null
                    // when the item is not realized, so keyboard navigation starts from the
                    // selected item when possible.
                    CreatedLabelListBox.Focus();

                    (CreatedLabelListBox.ItemContainerGenerator.ContainerFromItem(firstItemOfGroup) as ListBoxItem)
                        ?.Focus();
                }
            });
        }

        /// <summary>
        /// This is the first ScrollViewer found inside the list box's visual tree.
        /// </summary>
        private ScrollViewer? ListScrollViewer =>
            CreatedLabelListBox.EnumerateChildControls<ScrollViewer>().FirstOrDefault();

        private void ScrollGroupToTop(CreatedLbxFileDisplayModel firstItemOfGroup, string groupName)
        {
            // ScrollIntoView followed by UpdateLayout realizes the item's container and its group
            // header, so they can be located below.
            CreatedLabelListBox.ScrollIntoView(firstItemOfGroup);
            CreatedLabelListBox.UpdateLayout();

            var scrollViewer = ListScrollViewer;
            if (scrollViewer == null)
                return;

            // There are at most two passes because the target's position can change after a scroll
            // and relayout, so the offset is measured again. Each pass prefers the StackPanel
            // named "header" whose Tag equals the group name and falls back to the item container.
            for (var i = 0; i < 2; i++)
            {
                var targetElement = (UIElement?)scrollViewer
                                    .EnumerateChildControls<StackPanel>(x => x.Name == "header")
                                    .FirstOrDefault(x => Equals(x.Tag, groupName))
                                ?? CreatedLabelListBox.ItemContainerGenerator.ContainerFromItem(firstItemOfGroup) as UIElement;
                if (targetElement == null)
                    return;

                // delta is the target's top relative to the viewer. For example, a header at Y 120
                // with offset 300 scrolls to 420, which puts it at the top. Within one pixel
                // counts as done.
                var delta = targetElement.TranslatePoint(new Point(0, 0), scrollViewer).Y;
                if (Math.Abs(delta) < 1)
                    return;

                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + delta);
                CreatedLabelListBox.UpdateLayout();
            }
        }

        /// <summary>
        /// A click on the category list re-runs the group selection directly, even when the
        /// selected category did not change.
        /// </summary>
        private void LabelTypeList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            categoryClicked = true;
            CreatedLabelUpdated(sender, e);
        }

        private void CreatedLabelScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Exactly one scroll event is skipped after a category click; otherwise the scroll to
            // the group could reselect a neighbouring category.
            if (categoryClicked)
            {
                categoryClicked = false;
                return;
            }

            // ScrollChanged is a routed event, so the source is checked to be a ScrollViewer
            // before reading its items.
            if (e.OriginalSource is ScrollViewer scrollViewer)
            {
                var currentCategory = GetCurrentDisplayCategory(scrollViewer);
                if (currentCategory != null)
                {
                    labelTypeList.SelectedItem = currentCategory;
                }
            }
        }

        private static string? GetCurrentDisplayCategory(ScrollViewer scrollViewer)
        {
            // Realized items are sorted by their top edge relative to the viewer.
            var itemsWithOffsets = scrollViewer.EnumerateChildControls<ListBoxItem>()
                .Select(item => new
                {
                    Item = item,
                    Y = item.TranslatePoint(new Point(0, 0), scrollViewer).Y
                })
                .OrderBy(x => x.Y)
                .ToList();

            if (itemsWithOffsets.Count == 0)
                return null;

            // This picks the first item whose top is at or below the viewport top. For example,
            // tops at -30, 10 and 50 give the item at 10. If every top is above, the lowest item
            // is used.
            var current = itemsWithOffsets.FirstOrDefault(x => x.Y >= 0) ?? itemsWithOffsets[^1];
            return (current.Item.DataContext as CreatedLbxFileDisplayModel)?.CreatedLbxTypeName;
        }

        private void CreatedLabelListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var container = ItemsControl.ContainerFromElement(CreatedLabelListBox, e.OriginalSource as DependencyObject);
            // Only double-clicks inside an item container run the command, not clicks on the
            // scrollbar or empty space.
            if (container is not ListBoxItem)
                return;

            ViewModel?.DecideLabelCommand.Execute();
        }

        private void ListBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not bool newVisible || e.OldValue is not bool oldVisible)
                return;

            if (newVisible && !oldVisible)
            {
                ViewModel!.SetListVisible(true);
                // When UpdateCreatedLabel returns false, thumbnails for already realized items are
                // requested at Loaded priority, after layout has produced the containers.
                if (!ViewModel!.UpdateCreatedLabel())
                {
                    Dispatcher.BeginInvoke(new Action(RequestThumbnailsForRealizedItems), DispatcherPriority.Loaded);
                }
            }
            else if (!newVisible && oldVisible)
            {
                ViewModel!.SetListVisible(false);
                ViewModel.ReleaseAllThumbnails();
            }
        }

        private void RequestThumbnailsForRealizedItems()
        {
            foreach (var item in CreatedLabelListBox.EnumerateChildControls<ListBoxItem>())
            {
                ViewModel?.RequestThumbnail(item.DataContext as CreatedLbxFileDisplayModel);
            }
        }

        private void ThumbnailHost_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is not FrameworkElement host)
                return;

            var model = host.DataContext as CreatedLbxFileDisplayModel;
            // The model is kept in Tag so Unloaded and DataContextChanged release the same model
            // this host requested, even after its DataContext has changed.
            host.Tag = model;
            ViewModel?.RequestThumbnail(model);
        }

        private void ThumbnailHost_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is not FrameworkElement host)
                return;

            ViewModel?.ReleaseThumbnail(host.Tag as CreatedLbxFileDisplayModel);
            host.Tag = null;
        }

        private void ThumbnailHost_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not FrameworkElement host)
                return;

            var previousModel = host.Tag as CreatedLbxFileDisplayModel;
            var currentModel = e.NewValue as CreatedLbxFileDisplayModel;
            host.Tag = currentModel;

            // A host that is not yet loaded gets its request from Loaded instead. The new
            // thumbnail is requested before the old one is released.
            if (host.IsLoaded)
            {
                ViewModel?.RequestThumbnail(currentModel);
            }

            ViewModel?.ReleaseThumbnail(previousModel);
        }
    }
}
