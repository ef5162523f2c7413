/*
 * Keeps the template page's scroll position and its category list in step for the PT_CIV market.
 * The constructor binds the view model to that market and hands it UpdateView as the
 * CategorySelected callback, so choosing a category focuses its labels and scrolls to them.
 * ScrollChanged works the other way, marking whichever category is on screen as selected. The two
 * share _changeIndexFlag so that a scroll UpdateView causes is not read back as a user scroll.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

public partial class TemplateViewCIV
{
    /// <summary>
    /// Last offset handled, so repeated events at an unchanged position do nothing.
    /// </summary>
    private double _previousVerticalOffset;

    [NotNull]
    private TemplateViewModel? ViewModel => DataContext as TemplateViewModel;

    /// <summary>
    /// False while a scroll started by UpdateView is pending; the next ScrollChanged consumes it
    /// and sets it back to true.
    /// </summary>
    private bool _changeIndexFlag = true;

    public TemplateViewCIV()
    {
        InitializeComponent();
        ViewModel!.Market = LibEscloud.Market.PT_CIV;
        ViewModel.CategorySelected = UpdateView;
    }

    private void UpdateView(string? categoryDisplayName, int index)
    {
        _changeIndexFlag = false;

        if (categoryDisplayName is null)
        {
            categoryView.FocusFirstButton();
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
        // The labels sit below the category area, so a rendered height of 200, a top margin of 10
        // and a label offset of 350 give 560.
        var categoryHeight = categoryView.TemplateImageScrollViewer.ActualHeight + categoryView.TemplateImageScrollViewer.Margin.Top;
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
        // Fires only when visibility changes from false to true, resetting the page to the first
        // category at the top.
        if (e.NewValue is bool isShow and true && e.OldValue is bool wasShown and false)
        {
            UpdateView(null, -1);
        }
    }
}
