/*
 * Code-behind for a WPF user control; its constructor does nothing except build the XAML-declared
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class DatabaseSearchView : UserControl
{
    public DatabaseSearchView() => InitializeComponent();
}
