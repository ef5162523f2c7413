/*
 * Code-behind for PrintProgressView; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// PrintProgressView.xaml の相互作用ロジック
/// </summary>
public partial class PrintProgressView : UserControl
{
    public PrintProgressView()
    {
        InitializeComponent();
    }
}
