/*
 * Code-behind for PrintSettingView; the constructor only loads the layout defined in XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.Models;
using PrinoRa.Wpf.Resources.Controls;
using PrinoRa.Wpf.ViewModels;


namespace PrinoRa.Wpf.Views;

public partial class PrintSettingView : UserControl
{
    public PrintSettingView()
    {
        InitializeComponent();
    }
}
