/*
 * Code-behind for a label settings control. A closed combo box drop-down, a radio button click and
 * an expander opening or closing each ask the bound LabelSettingViewModel to FocusView.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// LabelSettingView.xaml の相互作用ロジック
/// </summary>
public partial class LabelSettingView : UserControl
{
    public LabelSettingView()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Each handler does nothing when DataContext is not a LabelSettingViewModel, because the
    /// as-cast yields null and the ?. call is skipped.
    /// </summary>
    private void ComboBox_DropDownClosed(object sender, EventArgs e) => (DataContext as LabelSettingViewModel)?.FocusView();
    private void RadioButton_Click(object sender, RoutedEventArgs e) => (DataContext as LabelSettingViewModel)?.FocusView();
    private void ExpanderHasExpanded(object sender, RoutedEventArgs args) => (DataContext as LabelSettingViewModel)?.FocusView();
    private void ExpanderHasCollapsed(object sender, RoutedEventArgs args) => (DataContext as LabelSettingViewModel)?.FocusView();
}
