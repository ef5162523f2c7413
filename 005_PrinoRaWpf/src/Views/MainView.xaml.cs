/*
 * Code-behind for the main window. It passes the injected region manager to its view model,
 * shrinks itself to fit the screen work area and records the last activated instance. Once loaded,
 * it hooks a message receiver. It caps the database row's height so it fits beside the sheet
 * settings row inside the label area, recomputing this on load, on resize and on visibility
 * changes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;
using Prism.Regions;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// MainView.xaml の相互作用ロジック
/// </summary>
/// 
public partial class MainView : Window
{
    [DllImport("user32.dll")]
    private static extern bool IsWindowEnabled(IntPtr hWnd);

    /// <summary>
    /// Set on each Activated event, so with several main windows open it points at the one
    /// activated last; null until any window is activated.
    /// </summary>
    public static MainView? LastActivatedMainView { get; private set; } = null;

    public IRegionManager RegionManager { get; }

    public MainView(IRegionManager regionManager)
    {
        InitializeComponent();

        // The cast below needs the XAML to have set a DataContext implementing IWindowViewModel,
        // so it must follow InitializeComponent.
        RegionManager = regionManager;
        ((IWindowViewModel)this.DataContext).RegionManager = regionManager;

        Loaded += MainView_Loaded;
        Activated += MainView_Activated;

        if (SystemParameters.WorkArea.Width < this.Width ||
            SystemParameters.WorkArea.Height < this.Height)
        {
            this.Width = SystemParameters.WorkArea.Width;
            this.Height = SystemParameters.WorkArea.Height;
        }
    }

    private void MainView_Activated(object? sender, EventArgs e)
    {
        LastActivatedMainView = this;
    }

    private void MainView_Loaded(object sender, RoutedEventArgs e)
    {
        WindowUtil.AddRecieveHook(this, App.HomeView.CopyDataMessageReciever);
        UpdateDatabaseRowMaxHeight();
    }

    private void LabelAreaBorder_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateDatabaseRowMaxHeight();
    }

    private void DatabaseViewBorder_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateDatabaseRowMaxHeight();
    }

    private void UpdateDatabaseRowMaxHeight()
    {
        if (DatabaseViewBorder.Visibility != Visibility.Visible)
        {
            DatabaseRow.ClearValue(RowDefinition.MaxHeightProperty);
            return;
        }

        var borderThickness = LabelAreaBorder.BorderThickness;
        // Example: a 600 high label area with 1 px top and bottom borders and a 100 high sheet
        // settings row leaves 600 - 1 - 1 - 100 - 8 = 490.
        var availableHeight = LabelAreaBorder.ActualHeight - borderThickness.Top - borderThickness.Bottom - SheetSettingViewRow.ActualHeight - 8;
        var maxHeight = Math.Max(0, availableHeight);

        DatabaseRow.MaxHeight = maxHeight;

        // A stored height is clamped to the cap, so a saved 700 becomes 490; SetCurrentValue keeps
        // any binding on Height in place, and an unparsable value leaves the height unchanged.
        if ((DataContext as MainViewModel) is {} vm && double.TryParse(vm.DatabaseViewHeight.Value, out var height))
        {
            DatabaseRow.SetCurrentValue(RowDefinition.HeightProperty, new GridLength(Math.Min(height, maxHeight)));
        }
    }

    private void Window_DragOver(object sender, DragEventArgs e)
    {
        Activate();
        // While the native window is disabled, the drag is refused by showing no drop effect.
        if (!IsWindowEnabled(new WindowInteropHelper(this).Handle))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    private void ExpanderHasExpanded(object sender, RoutedEventArgs args)
    {
        (DataContext as MainViewModel)?.FocusView();
    }

    private void ExpanderHasCollapsed(object sender, RoutedEventArgs args)
    {
        (DataContext as MainViewModel)?.FocusView();
    }
}
