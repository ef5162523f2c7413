/*
 * Backs the frame panel: the constructor builds a PtFrameObjectProperty model, shares its
 * category-name and preview collections with the view under two lock objects, and loads them. Two
 * index spaces are kept in step. SelectedFrameCategoryNamesIndex counts entries of
 * FrameCategoryNames, while VerticalOffsetToScroll counts rows of FrameCategoryPreviewsCollection,
 * and the two are matched through the category name's string form. Scrolling moves the combo-box
 * index, and a combo-box change moves the scroll offset, with _isScrollChangedByScrolling stopping
 * the echo. OnNavigatedTo then attaches the handler, undo manager and colour property passed by
 * navigation.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using Prism.Commands;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class FramePropertyViewModel : ObjectPropertyViewModel
    {
        /// <summary>
        /// Row of FrameCategoryPreviewsCollection the view should scroll to; it is set from the
        /// model's selected row and from combo-box changes.
        /// </summary>
        int _verticalOffsetToScroll;
        public override PtObjectType ObjectType => PtObjectType.Frame;

        public override string Header => Resource.ELblObjPnlFrameFrame;

        // フレームカテゴリの名前と、対応しているフレームプレビューのリスト
        public ObservableCollection<LocalizedEnum<FrameCategoryId>> FrameCategoryNames { get; }
        public ObservableCollection<FrameCategoryPreviews> FrameCategoryPreviewsCollection { get; }

        // カラーパレットから選ばれたカラー
        public ObservableCollectionExtended<ObjectColor> ObjectColorList { get; private set; }
        public ReactiveProperty<ObjectColor> SelectedObjectPenColor { get; private set; }

        public ReactiveProperty<bool> IsObjectColorVisible { get; private set; }

        /// <summary>
        /// True only while a scroll-driven index change is in flight, so the index subscriber does
        /// not move the scroll offset back.
        /// </summary>
        bool _isScrollChangedByScrolling;
        readonly PtFrameObjectProperty _ptFrameObjectProperty;

        // フレームカテゴリ名選択変更により、スクロール画像を変更
        public ReactiveProperty<int> SelectedFrameCategoryNamesIndex { get; }

        public FramePropertyViewModel(IDirectoryPathService directoryPathService, ILbxFactoryService lbxFactoryService ) :base(false) {
            // The lambda reads _ptFrameObjectProperty when it runs, not when it is built, so
            // creating it before the field is assigned below works.
            ButtonCommand = new DelegateCommand<FrameItemPreview>((item) =>
            {
                _ptFrameObjectProperty.FrameProperty = item.ExportToObjectProperty();
            });

            _ptFrameObjectProperty = new PtFrameObjectProperty().AddTo(_disposables);
            FrameCategoryNames = _ptFrameObjectProperty.FrameCategoryNames;
            // The same lock objects go to Load below, so WPF and the loader synchronise on them;
            // as field initialisers they are set before this constructor body runs.
            BindingOperations.EnableCollectionSynchronization(FrameCategoryNames, _lockCategoryNames);
            FrameCategoryPreviewsCollection = _ptFrameObjectProperty.FrameCategoryPreviewsCollection;
            BindingOperations.EnableCollectionSynchronization(FrameCategoryPreviewsCollection, _lockPreviewsCollection);

            _ptFrameObjectProperty.Load(directoryPathService, lbxFactoryService,_lockCategoryNames,  _lockPreviewsCollection);

            // コンボボックス用のフレームカテゴリのIndexとスクロールすべき画像のIndexのプロパティ作成
            SelectedFrameCategoryNamesIndex = new ReactiveProperty<int>(0).AddTo(_disposables);

            // フレーム変更*1
            _ptFrameObjectProperty.ObserveProperty(x => x.SelectedFrameRowIndex,true)
                .Subscribe(x => VerticalOffsetToScroll = x).AddTo(_disposables);

            // スクロールでコンボボックスの自動的な切り替え*2
            ScrollChangedCommand = new DelegateCommand<ScrollChangedEventArgs>(e =>
            {
                // The offset is used as a row index into the preview collection: offset 3.7
                // truncates to row 3, whose CategoryName is looked up in FrameCategoryNames by
                // ToString comparison. Offsets outside the collection are ignored.
                var index = (int)e.VerticalOffset;
                if (0 <= index && index < FrameCategoryPreviewsCollection.Count)
                {
                    var selectCategoryName = FrameCategoryPreviewsCollection[index].CategoryName;
                    var frameCategoryEnumNames = ListUtil.FindIndex(FrameCategoryNames, x => x.ToString() == selectCategoryName);
                    // The flag is set only when the index will really change, because
                    // ReactiveProperty notifies only on a different value; otherwise the flag
                    // would stay set and swallow the next combo-box change.
                    _isScrollChangedByScrolling = SelectedFrameCategoryNamesIndex.Value != frameCategoryEnumNames;
                    SelectedFrameCategoryNamesIndex.Value = frameCategoryEnumNames;
                }
            });

            // コンボボックスの変更により、VerticalOffsetを１度だけ変更
            SelectedFrameCategoryNamesIndex.Subscribe(x =>
            {
                // Consumes the flag once; it is set only when the index actually changes, so
                // ReactiveProperty always raises a notification that clears it.
                if (_isScrollChangedByScrolling)
                {
                    _isScrollChangedByScrolling = false;
                    return;
                }

                // Subscribe pushes the current value 0 at once, so on construction the view
                // scrolls to the row FindIndex returns for the first category.
                if (0 <= x && x < FrameCategoryNames.Count)
                {
                    var selectedCategoryName = FrameCategoryNames[x];
                    VerticalOffsetToScroll = ListUtil.FindIndex(FrameCategoryPreviewsCollection, a => a.CategoryName == selectedCategoryName.ToString());
                }
            });
        }

        readonly object _lockCategoryNames = new object();
        readonly object _lockPreviewsCollection = new object();

        /// <summary>
        /// ビューへ遷移した時の処理
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext) {
            base.OnNavigatedTo(navigationContext);

            // LbxObjectHandlerの受取
            var lbxObjectHandler = navigationContext.Parameters["LbxObjectHandler"] as ILbxObjectHandler;
            if (lbxObjectHandler != null) {
                _ptFrameObjectProperty.SubscribeSelectedObjectChanged(lbxObjectHandler);
            }

            // UndoManagerの受取
            var undoManager = navigationContext.Parameters["UndoManager"] as IUndoManager;
            if (undoManager != null) {
                _ptFrameObjectProperty.SetUndoManager(undoManager);
            }

            // ColorPropertyの受け渡し
            var colorProperty = navigationContext.Parameters["ColorProperty"] as PtObjectColorProperty;
            // _colorProperty keeps the last one passed, so a later navigation without
            // ColorProperty reuses it; the first navigation must supply it, because the lines
            // below read it without a null check.
            if (colorProperty != null)
            {
                _colorProperty = colorProperty;
            }

            ObjectColorList = _colorProperty.ObjectSupportColors;
            // New synchronised properties are created on every navigation; the
            // RaisePropertyChanged calls make bindings pick up the replaced instances.
            SelectedObjectPenColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectPenColor).AddTo(_disposables);
            IsObjectColorVisible = _colorProperty.ToReactivePropertyAsSynchronized(x => x.IsObjectColorVisible).AddTo(_disposables);

            RaisePropertyChanged(nameof(ObjectColorList));
            RaisePropertyChanged(nameof(SelectedObjectPenColor));
            RaisePropertyChanged(nameof(IsObjectColorVisible));
        }

        private PtObjectColorProperty _colorProperty;
        public int VerticalOffsetToScroll
        {
            get => _verticalOffsetToScroll;
            set
            {
                // No equality check, so setting the same row again still notifies and the view can
                // scroll back to it.
                _verticalOffsetToScroll = value;
                RaisePropertyChanged();
            }
        }

        // スクロール画像の変更
        public DelegateCommand<ScrollChangedEventArgs> ScrollChangedCommand { get; }

        // フレーム画像の変更
        public DelegateCommand<FrameItemPreview> ButtonCommand { get; }
    }
}
