/*
 * Code-behind for ProgressView; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// ProgressView.xaml の相互作用ロジック
/// </summary>
public partial class ProgressView : UserControl
{
    public ProgressView()
    {
        InitializeComponent();
    }
}
