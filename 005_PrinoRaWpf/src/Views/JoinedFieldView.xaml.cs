using PrinoRa.Wpf.Converters;
using PrinoRa.Wpf.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PrinoRa.Wpf.Views;

public partial class JoinedFieldView : UserControl
{
	private JoinedFieldViewModel? ViewModel => DataContext as JoinedFieldViewModel;

	public JoinedFieldView()
	{
		InitializeComponent();
		// Needs DataContext already set by InitializeComponent; otherwise ViewModel is null and
		// this throws.
		ViewModel!.TextAdded += TextAdded;
		ViewModel.JoinedFieldData.Subscribe(text =>
		{
			// Setting Text raises TextChanged, which writes the same value back to
			// JoinedFieldData.
			JoinedFieldTextBox.Text = text;
		});
	}

	private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
	{
		// set a header for each row that indicates the row index
		e.Row.Header = (e.Row.GetIndex() + 1).ToString();
	}

	private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
	{
		e.Column = new DataGridTextColumn
		{
			Binding = new Binding($"[{e.PropertyName}]")
			{
				Converter = new DataGridConverter()
			},
			Header = ViewModel!.DatabaseSource.Value!.Columns[e.PropertyName]!.Caption
		};
	}

	private void ControlCodeButton_Click(object sender, RoutedEventArgs e)
	{//closes the popup when button is clicked
		// Moving focus to the text box makes the popup lose focus and close.
		JoinedFieldTextBox.Focus();
	}

	/// <summary>
	/// Send change to VM via property to simulate TwoWay binding
	/// </summary>
	private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
	{
		ViewModel!.JoinedFieldData.Value = JoinedFieldTextBox.Text;
		ViewModel.TextBox_TextChanged();
	}

	/// <summary>
	/// Insert Text at Cursorposition
	/// </summary>
	private void TextAdded(object? sender, JoinedFieldViewModel.TextChangedEventArgs e)
	{
		if (string.IsNullOrEmpty(e.AddedString)) { return; }
		var cursorposition = JoinedFieldTextBox.SelectionStart;
		var length = JoinedFieldTextBox.SelectionLength;
		var str = JoinedFieldTextBox.Text;
		//remove 0-length string if nothing is selected
		str = str.Remove(cursorposition, length).Insert(cursorposition, e.AddedString);
		JoinedFieldTextBox.Text = str;
		// The caret moves to the end of the inserted text, e.g. inserting "ab" at 3 puts it at 5.
		JoinedFieldTextBox.SelectionStart = cursorposition + e.AddedString.Length;
	}
}
