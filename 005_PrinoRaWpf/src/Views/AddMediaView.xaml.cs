/*
 * Builds the control from XAML and, once loaded, sets its hosting window's icon to the image from
 * GetSecurityIcon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PrinoRa.Wpf.Resources.Controls;

namespace PrinoRa.Wpf.Views;

public partial class AddMediaView : UserControl {
    public AddMediaView() {
        InitializeComponent();
        Loaded += (s, e) => {
            var window = Window.GetWindow(this);
            // Skipped when the control is not hosted in any window.
            if (window != null) {
                window.Icon = CreateUacShieldImage.GetSecurityIcon();
            }
        };
    }
}
