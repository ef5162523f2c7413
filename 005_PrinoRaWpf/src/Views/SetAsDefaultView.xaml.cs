/*
 * Code-behind for SetAsDefaultView; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// SetAsDefaultView.xaml の相互作用ロジック
/// </summary>
public partial class SetAsDefaultView : UserControl
{
    public SetAsDefaultView()
    {
        InitializeComponent();
    }
}
