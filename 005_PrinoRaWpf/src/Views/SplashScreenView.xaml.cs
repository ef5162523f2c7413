/*
 * Splash screen window; its code-behind only loads the XAML layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// SplashScreenView.xaml の相互作用ロジック
    /// </summary>
    public partial class SplashScreenView : Window
    {
        public SplashScreenView()
        {
            InitializeComponent();
        }
    }
}
