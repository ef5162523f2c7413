/*
 * User control code-behind that just loads its XAML markup on construction.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class ExportView : UserControl
{
	public ExportView()
	{
		InitializeComponent();
	}
}
