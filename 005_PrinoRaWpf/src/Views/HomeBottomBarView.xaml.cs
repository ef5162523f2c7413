/*
 * User control code-behind that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class HomeBottomBarView : UserControl
{
	public HomeBottomBarView()
	{
		InitializeComponent();
	}
}
