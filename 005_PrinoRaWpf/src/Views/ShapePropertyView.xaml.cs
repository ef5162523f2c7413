/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class ShapePropertyView : UserControl
{
    public ShapePropertyView()
    {
        InitializeComponent();
    }
}
