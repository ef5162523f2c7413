/*
 * Code-behind for a WPF user control; the constructor only loads the control's XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class DatabaseFilterView : UserControl
{
    public DatabaseFilterView() => InitializeComponent();
}
