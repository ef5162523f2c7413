using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

public partial class HomeView : Window
{
	public Prism.Regions.IRegionManager RegionManager { get; set; }
	private readonly IWindowService _launcher;

	public HomeView(Prism.Regions.IRegionManager regionManager, IWindowService launcher)
	{
		InitializeComponent();
		RegionManager = regionManager;
		Prism.Regions.RegionManager.SetRegionManager(this, regionManager);
		_launcher = launcher;

		(DataContext as IWindowViewModel)!.RegionManager = regionManager;
		// If either dimension exceeds the work area, both are clamped to the work area size.
		if (SystemParameters.WorkArea.Width < Width || SystemParameters.WorkArea.Height < Height)
		{
			Width = SystemParameters.WorkArea.Width;
			Height = SystemParameters.WorkArea.Height;
		}
	}

	/// <summary>
	/// When exiting the Home window, the application remains alive if the MainView exists.
	/// </summary>
	private void Window_Closing(object sender, CancelEventArgs e)
	{
		// While any MainView is open, closing only hides this window.
		if (Application.Current.Windows.OfType<Window>().Where(w => w is MainView).Count() > 0)
		{
			e.Cancel = true;
			Visibility = Visibility.Hidden;
		}
	}

	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		// The hook is added after Loaded, once the window has a handle to hook into.
		WindowUtil.AddRecieveHook(this, CopyDataMessageReciever);
	}

	/// <summary>
	/// RecieveHook registered by Loaded event.
	/// </summary>
	public void CopyDataMessageReciever(Window window, string arguments)
	{
		// Arguments are '|'-separated paths; only .lbx and .lbxs files, matched
		// case-insensitively, are opened, each in its own main window.
		var lbxfiles = arguments.Split("|", StringSplitOptions.None)
								.Where(x => Path.GetExtension(x).ToLower() == ".lbx" || Path.GetExtension(x).ToLower() == ".lbxs");
		if (lbxfiles.Any())
		{
			foreach (var lbxfile in lbxfiles)
			{
				_launcher.LaunchMainWindowFromLbxFile(new LoadFileModel(LoadFileType.Other, lbxfile));
			}
		}
		else
		{
			//WM_COPYDATA fired and no lbx file is found. 
			if (window.WindowState is WindowState.Minimized)
			{
				window.WindowState = WindowState.Normal;
			}
			else
			{
				window.Activate();
				//The following two lines are to bring the window to the front.
				window.Topmost = true;
				window.Topmost = false;
			}
		}
	}
}
