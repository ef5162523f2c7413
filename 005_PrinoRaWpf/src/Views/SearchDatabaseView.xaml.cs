/*
 * Code-behind for SearchDatabaseView; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// SearchDatabaseView.xaml の相互作用ロジック
/// </summary>
public partial class SearchDatabaseView : UserControl
{
    public SearchDatabaseView()
    {
        InitializeComponent();
    }
}
