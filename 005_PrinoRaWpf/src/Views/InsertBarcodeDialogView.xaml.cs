/*
 * Hosts a barcode property view inside a dialog; the view is created on first load from the dialog
 * view model's BarcodeVm.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class InsertBarcodeDialogView : UserControl
{
	public InsertBarcodeDialogView()
	{
		InitializeComponent();
		Loaded += OnLoaded;
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		var win = Window.GetWindow(this);
		if (win is not null)
		{
			// Fixes the window's width at its rendered width.
			win.MinWidth = win.ActualWidth;
			win.MaxWidth = win.ActualWidth;
		}

		if (Host.Content is null && DataContext is ViewModels.InsertBarcodeDialogViewModel vm && vm.BarcodeVm is not null)
		{
			Host.Content = new BarcodePropertyView() { DataContext = vm.BarcodeVm };
		}
	}
}
