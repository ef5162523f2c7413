using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Views;

public partial class CategoryViewCIV : UserControl {
    /// <summary>
    /// Category page without a carousel; it only manages focus.
    /// </summary>
    public CategoryViewCIV() {
        InitializeComponent();
    }

    /// <summary>
    /// Sets keyboard focus to the first button in the ItemsControl when the control becomes hidden.
    /// </summary>
    private void CategoryViewCIV_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        // Focus is reset when the page is hidden, so it starts on the first button when shown
        // again.
        if (!(bool)e.NewValue) {
            FocusFirstButton();
        }
    }

    /// <summary>
    /// Sets keyboard focus to the first button in the ItemsControl when the control is loaded.
    /// </summary>
    private void CategoryViewCIV_Loaded(object sender, RoutedEventArgs e) {
        FocusFirstButton();
    }

    /// <summary>
    /// Focuses the first child <see cref="System.Windows.Controls.Button"/> in the <see cref="System.Windows.Controls.ItemsControl"/>.
    /// </summary>
    public void FocusFirstButton() {
        var buttons = VisualTreeUtil.FindChildControls<Button>(ItemsControl);
        if (buttons.Count > 0) {
            buttons[0].Focus();
        }
    }
}
