/*
 * Syncs the selection of two range text boxes with a SerializeViewModel in both directions.
 * Selection changes push (start, length) to the view model, unchecking an enabled range toggle
 * commits the current selection as the range, and view model events set and focus the text box
 * selection.
 */
using System.Windows;
using System.Windows.Controls;
using PrinoRa.Wpf.ViewModels;
using PrinoRa.Wpf.Models;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// SerializeView.xaml の相互作用ロジック
/// </summary>
public partial class SerializeView : UserControl
{
    public SerializeView()
    {
        InitializeComponent();
    }

    private SerializeViewModel? ViewModel => DataContext as SerializeViewModel;

    /// <summary>
    /// Updates the in-progress selection on every caret or selection change; Range1 itself is
    /// written only when the toggle is unchecked.
    /// </summary>
    private void RangeText1_SelectionChanged(object sender, RoutedEventArgs e)
    {
        ViewModel!.Range1Selecting = (RangeText1.SelectionStart, RangeText1.SelectionLength);
    }

    private void RangeText2_SelectionChanged(object sender, RoutedEventArgs e)
    {
        ViewModel!.Range2Selecting = (RangeText2.SelectionStart, RangeText2.SelectionLength);
    }

    private void RangeButton1_Unchecked(object sender, RoutedEventArgs e)
    {
        // A disabled toggle that becomes unchecked leaves Range1 unchanged.
        if (!RangeButton1.IsEnabled)
        {
            return;
        }
        ViewModel!.Range1 = (RangeText1.SelectionStart, RangeText1.SelectionLength);
    }

    private void RangeButton2_Unchecked(object sender, RoutedEventArgs e)
    {
        if (!RangeButton2.IsEnabled)
        {
            return;
        }
        ViewModel!.Range2 = (RangeText2.SelectionStart, RangeText2.SelectionLength);
    }

    /// <summary>
    /// Handlers are added on every DataContext change and never removed; a null or
    /// non-SerializeViewModel context is ignored.
    /// </summary>
    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (ViewModel is null)
        {
            return;
        }
        ViewModel.Range1SelectionChanged += range =>
        {
            // The event's tuple is (start, length), the same order the view pushes.
            RangeText1.SelectionStart = range.Item1;
            RangeText1.SelectionLength = range.Item2;
            RangeText1.Focus();
        };
        ViewModel.Range2SelectionChanged += range =>
        {
            RangeText2.SelectionStart = range.Item1;
            RangeText2.SelectionLength = range.Item2;
            RangeText2.Focus();
        };
    }
}
