/*
 * Code-behind for the toolbar view, which only loads its XAML layout.
 */
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace PrinoRa.Wpf.Views;

public partial class ToolBarView
{
    public ToolBarView() => InitializeComponent();
}
