/*
 * Keeps the category list and the scrolling template area in step in both directions. The
 * constructor sets the view model's market and registers UpdateView as the CategorySelected
 * callback. Choosing a category focuses the target, marks that category selected and scrolls sv to
 * its header. ScrollChanged goes the other way and marks the category currently in view as the
 * user scrolls. The two share _changeIndexFlag, so the scroll that UpdateView itself causes does
 * not re-select a category.
 */
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// TemplateView.xaml の相互作用ロジック
    /// </summary>
    public partial class TemplateView : UserControl
    {
        TemplateViewModel ViewModel { get => DataContext as TemplateViewModel; }

        private bool _changeIndexFlag = true;

        private double _previousVerticalOffset = 0;


        public TemplateView()
        {
            InitializeComponent();
            // ViewModel is read from DataContext, so the view model must already be assigned by
            // the time InitializeComponent returns.
            ViewModel.Market = LibEscloud.Market.PT_HomeOffice;
            ViewModel.CategorySelected = new(UpdateView);
        }

        /// <summary>
        /// カテゴリィを更新する
        /// </summary>
        /// <param name="categoryDisplayName"></param>
        private void UpdateView(string? categoryDisplayName, int index)
        {
            // Cleared so that the ScrollChanged raised by the scroll below is skipped once and
            // cannot override the category chosen here.
            _changeIndexFlag = false;
            // 先頭へ
            if (categoryDisplayName == null)
            {
                categoryView.FocusFirstButton();
                // A null name means "go to the top": the first category is selected and GetOffset
                // returns 0.
                ViewModel.CategoryNameList[0].IsSelected = true;
            }
            else
            {
                templateLabelView.listView.Focus();
                // すでにフォーカスがある場合 GotFocus = ListViewItem_GotFocus が呼ばれないので手動で辻褄合わせ
                var item = templateLabelView.listView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                // The container is null if it has not been generated; then only the list view
                // itself holds focus.
                item?.Focus();

                (ViewModel.CategoryNameList.FirstOrDefault(x => x.DisplayName == categoryDisplayName) ?? ViewModel.CategoryNameList[0]).IsSelected = true;
            }
            // フォーカス自体はTemplateLabelにあり、ScrollChangedイベントも起こる (視野角内にListViewItemが入ってくる)ので、
            // if文の書き換えは TemplateLabelView のフォーカスイベント側ではなくこっちでしないといけない。
            sv.ScrollToVerticalOffset(GetOffset(categoryDisplayName));
            // The index is applied after scrolling; the call from Window_VisibileChanged passes
            // -1, which clears the selection.
            templateLabelView.listView.SelectedIndex = index;
        }

        /// <summary>
        /// TemplateImageScrollViewerとTemplateLabelViewのオフセットを考慮してScrollviewerから取り出す
        /// </summary>
        /// <param name="categoryDisplayName"></param>
        /// <returns></returns>
        private double GetOffset(string categoryDisplayName)
        {
            if (categoryDisplayName == null)
                return 0;
            // The label view sits below the image scroll viewer, so that viewer's height and top
            // margin are added; height 300, margin 10 and a header at 240 give 550.
            double imagepos = categoryView.TemplateImageScrollViewer.Height + categoryView.TemplateImageScrollViewer.Margin.Top;
            double labelpos = templateLabelView.GetScrollToVerticalOffset(categoryDisplayName);
            return imagepos + labelpos;
        }

        /// <summary>
        /// 表示領域に応じカテゴリを色付けする、ScrollViewWerChangedのイベントハンドラ
        /// </summary>
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A one-shot skip: the flag is restored and this programmatic scroll is ignored.
            if (!_changeIndexFlag)
            {
                _changeIndexFlag = true;
                return;
            }
            // Events that leave the vertical offset unchanged, such as horizontal scrolls, are
            // ignored.
            if (sv.VerticalOffset == _previousVerticalOffset)
                return;
            _previousVerticalOffset = sv.VerticalOffset;
            // At the very top the first category is highlighted, whatever else is visible.
            if (sv.VerticalOffset == 0)
                ViewModel.CategoryNameList[0].IsSelected = true;
            else
            {
                // Names that match no category fall back to the first one.
                var category = VisualTreeUtil.GetCurrentDisplayCategory(sv);
                (ViewModel.CategoryNameList.FirstOrDefault(x => x.DisplayName == category) ?? ViewModel.CategoryNameList[0]).IsSelected = true;
            }
            _changeIndexFlag = true;
        }

        /// <summary>
        /// 新しいテンプレートがshowされたときにUpdateViewを呼ぶ
        /// </summary>
        private void Window_VisibileChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a false-to-true change, meaning the control has just been shown, resets the
            // view to the top.
            if (e.NewValue is bool newv && e.OldValue is bool oldv)
                if (newv && !oldv)
                    UpdateView(null, -1);
        }
    }
}
