/*
 * Commits a typed file path by moving focus off the text box, and the resulting LostFocus makes
 * the view model reload the path.
 */
using PrinoRa.Wpf.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Views;

public partial class ImportDatabaseView : UserControl
{
	private ImportDatabaseViewModel? ViewModel => DataContext as ImportDatabaseViewModel;

	public ImportDatabaseView()
	{
		InitializeComponent();
	}

	private void FileText_KeyDown(object sender, KeyEventArgs e)
	{
		// Enter moves focus on only while OK is disabled, which fires LostFocus and so reloads the
		// path.
		if (e.Key is Key.Enter && !ViewModel!.OkIsEnabled.Value)
		{
			fileText.MoveFocus(new(FocusNavigationDirection.Next));
		}
	}

	private void Window_MouseDown(object sender, MouseButtonEventArgs e)
	{//clicking away from textbox commits the filepath
		fileText.MoveFocus(new(FocusNavigationDirection.Next));
	}

	private void FileText_LostFocus(object sender, System.Windows.RoutedEventArgs e)
	{
		ViewModel!.ReloadFilePath();
	}
}
