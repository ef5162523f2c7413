/*
 * Keeps the template page's scroll position and its category list in step for the Solution market.
 * UpdateView is handed to the view model as its CategorySelected callback, so it selects, focuses
 * and scrolls to the chosen category's labels. ScrollChanged goes the other way, marking the
 * category that is currently visible as selected. A shared flag stops the scroll that UpdateView
 * triggers from being handled as a user scroll.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

public partial class TemplateViewSolution
{
    private double _previousVerticalOffset;

    [NotNull]
    private TemplateViewModel? ViewModel => DataContext as TemplateViewModel;

    /// <summary>
    /// Cleared by UpdateView so that the next ScrollChanged skips its work and then sets the flag
    /// back to true.
    /// </summary>
    private bool _changeIndexFlag = true;

    public TemplateViewSolution()
    {
        InitializeComponent();
        ViewModel!.Market = LibEscloud.Market.Solution;
        ViewModel.CategorySelected = UpdateView;
    }

    private void UpdateView(string? categoryDisplayName, int index)
    {
        _changeIndexFlag = false;

        if (categoryDisplayName is null)
        {
            categoryView.FocusFirstButton();
            // A null name means reset, which selects the first category and later scrolls to
            // offset 0.
            ViewModel!.CategoryNameList[0].IsSelected = true;
        }
        else
        {
            templateLabelView.listView.Focus();
            (templateLabelView.listView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem)?.Focus();
            (ViewModel!.CategoryNameList.FirstOrDefault(x => x.DisplayName == categoryDisplayName) ?? ViewModel.CategoryNameList[0]).IsSelected = true;
        }

        sv.ScrollToVerticalOffset(GetOffset(categoryDisplayName));
        templateLabelView.listView.SelectedIndex = index;
    }

    private double GetOffset(string? categoryDisplayName)
    {
        if (categoryDisplayName is null)
        {
            return 0;
        }
        // Uses the set Height of the image scroller, not its rendered height, plus its top margin,
        // so that the offset lands past the category area.
        var categoryHeight = categoryView.TemplateImageScrollViewer.Height + categoryView.TemplateImageScrollViewer.Margin.Top;
        var verticalOffset = templateLabelView.GetScrollToVerticalOffset(categoryDisplayName);
        return categoryHeight + verticalOffset;
    }

    private void ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (!_changeIndexFlag)
        {
            _changeIndexFlag = true;
            return;
        }

        if (sv.VerticalOffset == _previousVerticalOffset)
        {
            return;
        }
        _previousVerticalOffset = sv.VerticalOffset;

        if (sv.VerticalOffset == 0)
        {
            ViewModel!.CategoryNameList[0].IsSelected = true;
        }
        else
        {
            var categoryDisplayName = VisualTreeUtil.GetCurrentDisplayCategory(sv);
            (ViewModel!.CategoryNameList.FirstOrDefault(x => x.DisplayName == categoryDisplayName) ?? ViewModel.CategoryNameList[0]).IsSelected = true;
        }

        _changeIndexFlag = true;
    }

    private void Window_VisibileChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Fires only when visibility changes from false to true.
        if (e.NewValue is bool isShow and true && e.OldValue is bool wasShown and false)
        {
            UpdateView(null, -1);
        }
    }
}
