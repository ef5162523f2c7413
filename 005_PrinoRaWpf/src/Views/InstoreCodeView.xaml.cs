/*
 * User control where pressing Enter in a text box clears keyboard focus and marks the key handled.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Views;

public partial class InstoreCodeView : UserControl
{
	public InstoreCodeView()
	{
		InitializeComponent();
	}

	private void TextBox_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Enter)
		{
			Keyboard.ClearFocus();
			e.Handled = true;
		}
	}
}
