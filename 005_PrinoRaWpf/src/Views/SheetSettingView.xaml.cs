/*
 * Code-behind for a sheet list whose names are edited in place in text boxes, and whose items can
 * be dragged to new positions. An edit is pushed to the binding source on Enter or when the box
 * loses focus. Escape first restores the item's Name and then pushes. The selected item, or the
 * item under a drag, is scrolled into view. One shared SheetMoveGuide marks the drop target while
 * a ListBoxItem is dragged over the DockPanel, and DragLeave and Drop clear it.
 */
using PrinoRa.Wpf.Resources.Controls;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// SheetSettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class SheetSettingView : UserControl
    {
        public SheetSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enter commits the typed text explicitly instead of waiting for the binding's own update
        /// trigger. Escape undoes the edit. Other keys pass through untouched.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;

            // Binding
            if (e.Key == Key.Enter)
            {
                tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
            // ラベル名を復元
            else if (e.Key == Key.Escape)
            {
                var item = tb.DataContext as SheetNameDisplayObject;
                // Writing Name back into Text and then calling UpdateSource sends the source the
                // value it already held, so uncommitted typing is thrown away.
                tb.Text = item.Name;
                tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }

        /// <summary>
        /// When the box becomes visible it takes focus and selects all its text, so typing replaces
        /// the whole name. Becoming hidden does nothing.
        /// </summary>
        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue) // IsVisible = True
            {
                if (sender is TextBox tb)
                {
                    tb.Focus();
                    tb.SelectAll();
                }
            }
        }

        /// <summary>
        /// Losing focus commits just as Enter does, so clicking elsewhere keeps the typed name.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox lb)
            {
                // If no container has been generated for the selected item, selectedItem is null
                // and nothing scrolls.
                var selectedItem = (FrameworkElement)lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem) as ListBoxItem;
                selectedItem?.BringIntoView();
            }
        }

        // マウスカーソルに合わせて表示を切り替えたかったが
        // 移動中はマウスカーソルを検知しない (Preview)DragOver がマウスアップまで発生しない。
        // 現在の DragDropHelper ヘルパークラスではマウスカーソル位置はわからないので、
        // 結局、移動先シートに合わせた位置表示しかできない。。。
        private readonly SheetMoveGuide _sheetMoveGuide = new();

        /// <summary>
        /// Finds the ListBoxItem that contains the element under the drag and scrolls it into view,
        /// so partly hidden items are revealed during a drag. Effects are left unchanged.
        /// </summary>
        private void ListBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            // フレームワーク要素が表示されていれば良いので、最初にみつかったものがリストボックスアイテムでいいのでは
            if (sender is ListBox lb)
            {
                var selectedItem = (FrameworkElement)lb.ContainerFromElement(e.OriginalSource as FrameworkElement) as ListBoxItem;
                selectedItem?.BringIntoView();
            }
        }

        private void DockPanel_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Only drag data holding a ListBoxItem is handled here; any other data falls to the
            // else branch and is refused.
            var draggedItem = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;
            if (draggedItem != null)
            {
                // Walks up from the dragged item to its ListBox and then to that list's
                // ScrollViewer; the guide is positioned against this scroll viewer.
                var parentListBox = VisualTreeUtil.FindParent<ListBox>(draggedItem);
                var scrollViewer = VisualTreeUtil.FindParent<ScrollViewer>(parentListBox);

                // ドラッグ先のリストボックスアイテムを取得
                var selectedItem = (FrameworkElement)parentListBox.ContainerFromElement(e.OriginalSource as FrameworkElement) as ListBoxItem;
                if (selectedItem != null) // ListBoxItemにドラッグ
                {
                    _sheetMoveGuide.ShowSheetMoveDrag(scrollViewer, selectedItem);
                }
                // 左右にスクロールボタンがある場合にぎりぎりListBoxItem範囲からはずれてたら左右ボタンにドラッグ
                else if (e.Source is ScrollViewer) // 左ボタン
                {
                    // スクロールさせる
                    scrollViewer.LineLeft();
                    // After one line of scrolling left, an offset of 0 means the left end is
                    // reached, so the guide is shown against the whole list box.
                    if (scrollViewer.HorizontalOffset == 0)
                        _sheetMoveGuide.ShowSheetMoveDrag(scrollViewer, parentListBox);
                }
                else // 右ボタン
                {
                    // スクロールさせる
                    scrollViewer.LineRight();
                    // Once the offset equals ScrollableWidth the right end is reached, and the
                    // guide is shown against addSheetButton instead.
                    if (scrollViewer.HorizontalOffset == scrollViewer.ScrollableWidth)
                        _sheetMoveGuide.ShowSheetMoveDrag(scrollViewer, addSheetButton);
                }
            }
            // 違ったらドロップさせない
            else
            {
                // Setting None and Handled refuses the drop and stops further handling of this
                // drag event.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        // ドラッグキャンセルした場合右ボタンの隠れ判断が残るが、DockPanel単位のため残ってしまうのは仕方がないかも。
        // ActualWidthではなくScrollableWidthから判断すると、(Preview)DragLeave でも LineRightしたのに表示が残ってしまう。
        private void DockPanel_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving and dropping both clear the guide, so no marker stays behind after the drag
            // ends.
            _sheetMoveGuide.Clear();
        }

        private void DockPanel_Drop(object sender, DragEventArgs e)
        {
            _sheetMoveGuide.Clear();
        }
    }

}
