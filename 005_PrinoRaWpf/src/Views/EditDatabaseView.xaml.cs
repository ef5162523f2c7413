using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PrinoRa.Wpf.Views;

public partial class EditDatabaseView : UserControl
{
	private EditDatabaseViewModel? ViewModel => DataContext as EditDatabaseViewModel;

	public EditDatabaseView()
	{
		InitializeComponent();
	}

	private void Database_Loaded(object sender, RoutedEventArgs e)
	{
		// Subscribed on every Loaded, so reloading the view adds FocusView again without removing
		// the old handler.
		ViewModel!.HistoryChanged += FocusView;
		// make first cell active after all columns have been created:
		Dispatcher.BeginInvoke(() =>
		{
			if (Database.Items.Count > 0 && Database.Columns.Count > 0)
			{
				Database.CurrentCell = GetCellInfo(0, 0);
				Database.SelectedCells.Add(Database.CurrentCell);
				Database.BeginEdit();
			}
		}, System.Windows.Threading.DispatcherPriority.Background);
	}

	private void FocusView()
	{
		Database.Focus();
	}

	private void Database_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
	{
		if (Database.SelectedCells.Count == 0)
		{
			// An empty selection is reported as Rectangle.Empty rather than a zero-size rectangle
			// at some position.
			ViewModel!.SelectedCells = System.Drawing.Rectangle.Empty;
			return;
		}
		// The selection is reduced to its bounding rectangle, so a scattered Ctrl selection of
		// (0,0) and (2,3) reports x 0, y 0, width 3, height 4.
		List<System.Drawing.Point> cells = Database.SelectedCells.Select(GetCellPos).ToList();
		int min_x = cells.Min(cell => cell.X);
		int min_y = cells.Min(cell => cell.Y);
		int max_x = cells.Max(cell => cell.X);
		int max_y = cells.Max(cell => cell.Y);
		ViewModel!.SelectedCells = new(min_x, min_y, max_x - min_x + 1, max_y - min_y + 1);
	}

	/// <returns>The absolute position of the given cell. Position starts at (0,0)</returns>
	private System.Drawing.Point GetCellPos(DataGridCellInfo cellInfo)
	{
		int y_pos = Database.Items.IndexOf(cellInfo.Item);
		// Uses DisplayIndex, so X follows the on-screen column order, not the column's index in
		// the collection.
		return new System.Drawing.Point(cellInfo.Column.DisplayIndex, y_pos);
	}

	#region Hacks

	/// <returns>The DataGridCellInfo for the given row and col if possible</returns>
	/// <exception cref="IndexOutOfRangeException"></exception>
	private DataGridCellInfo GetCellInfo(int row, int col)
	{
		return new DataGridCellInfo(Database.Items[row]!, Database.Columns[col]);
	}

	/// <summary>
	/// Ends the current edit and creates a new history state only if user changed content
	/// <para />Dispatcher call is neccessary for cases when CellEditEnding is called during another update
	/// </summary>
	private void Database_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
	{
		if (e.EditAction == DataGridEditAction.Cancel)
		{
			return;
		}
		// Cancelled edits add no history; the call is deferred so the committed value has reached
		// the source before the history state is taken.
		Dispatcher.BeginInvoke(ViewModel!.AddHistory, System.Windows.Threading.DispatcherPriority.Background);
	}

	private void Database_AutoGeneratingColumns(object sender, DataGridAutoGeneratingColumnEventArgs e)
	{
		// The indexer binding reads the DataRowView column by name, and LostFocus means the source
		// updates only when the editing box loses focus.
		e.Column = new DataGridTextColumn
		{
			Binding = new Binding($"[{e.PropertyName}]")
			{
				UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
			},
			Header = ViewModel!.DatabaseSource.Value!.Columns[e.PropertyName]!.Caption,
			EditingElementStyle = Database.Resources["DataGridCellTextBoxStyle"] as Style
		};
	}

	/// <summary>
	/// Make multiple cells able to be selected in datagrid
	/// </summary>
	private void Database_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		//commits current cell if edited.
		DataGridCell? datacell = (e.OriginalSource as DependencyObject).FindParent<DataGridCell>();
		// Ctrl+click adds this cell to the selection after committing any pending edit; the click
		// is handled so the grid does not apply its own Ctrl toggling.
		if (datacell is not null && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
		{
			Database.CommitEdit();
			datacell.IsSelected = true;
			e.Handled = true;
		}
	}

	/// <summary>
	/// Make Alt+Return add linebreaks in cell editing
	/// </summary>
	private void Database_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		// Alt+Enter arrives as Key.System with the real key in SystemKey, so both must be checked.
		if (e.OriginalSource is TextBox textbox && Keyboard.Modifiers == ModifierKeys.Alt && e.Key == Key.System && e.SystemKey == Key.Enter)
		{
			e.Handled = true;
			int index = textbox.CaretIndex;
			// Selected text is replaced by the line break, and the caret is put after the inserted
			// characters.
			textbox.Text = textbox.Text.Remove(textbox.SelectionStart, textbox.SelectionLength).Insert(textbox.CaretIndex, Environment.NewLine);
			textbox.CaretIndex = index + Environment.NewLine.Length;
		}
		//Make tab commit the input without leaving the row at its first or last cell
		if (e.Key == Key.Tab)
		{
			Database.CommitEdit();
			// Tab past the last column, or Shift+Tab before the first, is swallowed so focus stays
			// in the row.
			if (((Keyboard.Modifiers == ModifierKeys.None && Database.CurrentCell.Column.DisplayIndex == Database.Columns.Count - 1)) ||
				((Keyboard.Modifiers == ModifierKeys.Shift && Database.CurrentCell.Column.DisplayIndex == 0)))
			{
				e.Handled = true;
			}
		}
	}

	private void Database_ContextMenuOpening(object sender, ContextMenuEventArgs e)
	{
		// Commits a pending edit before the menu's commands act on the table.
		Database.CommitEdit();
	}

	#endregion
}
