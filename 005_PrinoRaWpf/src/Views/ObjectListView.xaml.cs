/*
 * Code-behind that adjusts mouse handling for the object lists. The wheel scrolls one line per
 * event. Clicks that land inside a TextBox are left alone. On an item that is already selected,
 * Ctrl+left-click deselects it, and a double-click on a favorites item runs the view model's
 * insert command. A press on the favorites tab outside any item clears its selection, and a
 * right-click on an unselected item makes it the only selected one.
 */
using PrinoRa.Wpf.ViewModels;
using PrinoRa.Wpf.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Views;

public partial class ObjectListView : UserControl {
	public ObjectListView() {
		InitializeComponent();
	}

	/// <summary>
	/// Moves one line per wheel event whatever the size of Delta, and marks the event handled so
	/// the default wheel scrolling does not also run.
	/// </summary>
	private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
		if ( sender is ScrollViewer scrollView ) {
			if ( e.Delta > 0 ) {
				scrollView.LineUp();
			} else {
				scrollView.LineDown();
			}
			e.Handled = true;
		}
	}

	private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
		// TextBoxの上をクリックした場合は選択対象外とする
		if ( VisualTreeUtil.FindParent<TextBox>(e.OriginalSource as DependencyObject) is not null ) {
			return;
		}

		if ( sender is not ListBoxItem listBoxItem ) {
			return;
		}

		// Presses on unselected items pass through so the ListBox's normal selection logic handles
		// them.
		if( !listBoxItem.IsSelected ) {
			return;
		}

		// Ctrl+左クリックでの選択解除を実装
		if ( ( e.ChangedButton == MouseButton.Left ) && ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control ) {
			listBoxItem.IsSelected = false;
			e.Handled = true;
			return;
		}

		// お気に入りタブのアイテムをダブルクリックで配置
		if ( ( e.ChangedButton == MouseButton.Left ) && ( e.ClickCount >= 2 ) &&
			( ItemsControl.ItemsControlFromItemContainer(listBoxItem) == this.favoriteListbox ) ) {
			if ( DataContext is ObjectListViewModel viewModel &&
				viewModel.InsertFavoritesCommand.CanExecute() ) {
				viewModel.InsertFavoritesCommand.Execute();
			}
		}

		// Handling the preview event also stops the bubbling press, so the ListBox does not
		// reprocess clicks on already selected items.
		e.Handled = true;
	}

	private void FavoriteTab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
		// A press on empty tab space, not on any item, clears the favorites selection.
		if ( VisualTreeUtil.FindParent<ListBoxItem>(e.OriginalSource as DependencyObject) == null ) {
			this.favoriteListbox.UnselectAll();
		}
	}

	private void FavoriteItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
		// TextBoxの上なら右クリック選択をスキップする
		if ( VisualTreeUtil.FindParent<TextBox>(e.OriginalSource as DependencyObject) is not null ) {
			return;
		}

		// Replaces the selection only when the item is unselected, so right-clicking inside an
		// existing selection keeps it intact.
		if ( sender is ListBoxItem listBoxItem && !listBoxItem.IsSelected ) {
			if ( ItemsControl.ItemsControlFromItemContainer(listBoxItem) is ListBox listBox ) {
				listBox.UnselectAll();
				listBoxItem.IsSelected = true;
			}
		}
	}
}
