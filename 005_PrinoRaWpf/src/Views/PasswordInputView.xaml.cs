/*
 * Code-behind for PasswordInputView; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// PasswordInputView.xaml の相互作用ロジック
/// </summary>
public partial class PasswordInputView : UserControl
{
    public PasswordInputView()
    {
        InitializeComponent();
    }
}
