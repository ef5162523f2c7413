/*
 * Code-behind for a view whose only work is loading its XAML layout.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class TextDisplayView
{
    public TextDisplayView() => InitializeComponent();
}
