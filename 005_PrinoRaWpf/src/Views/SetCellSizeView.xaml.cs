/*
 * Code-behind for SetCellSizeView; the constructor only loads the layout defined in XAML, with no
 * further logic here.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.Models;
using PrinoRa.Wpf.Resources.Controls;
using PrinoRa.Wpf.ViewModels;

using Model = PrinoRa.Wpf.ViewModels.SetCellSizeViewModel;

namespace PrinoRa.Wpf.Views;

public partial class SetCellSizeView : UserControl
{
    public SetCellSizeView()
    {
        InitializeComponent();
    }
}
