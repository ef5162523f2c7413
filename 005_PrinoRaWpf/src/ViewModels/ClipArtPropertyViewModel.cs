/*
 * Backs the clip art panel: it shows category names beside a scrolling list of previews grouped by
 * category, applies a clicked preview to the selected object, and exposes the object's colour
 * settings. The constructor creates and loads the clip art property and shares its two collections
 * with WPF under lock objects. It also keeps the selected category index and the scroll offset in
 * step both ways, using _isScrollChangedByScrolling to break the loop. OnNavigatedTo then connects
 * the property to the selection handler and the undo manager, and binds the colour property passed
 * in.
 */
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Controls;
using System.Windows.Data;
using Prism.Commands;
using Prism.Common;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class ClipArtPropertyViewModel : ObjectPropertyViewModel
    {
        /// <summary>
        /// Scroll position pushed to the view; it is used as a row index into
        /// ClipartCategoryPreviewsCollection, not as pixels.
        /// </summary>
        private int _verticalOffsetToScroll;
        /// <summary>
        /// Set just before the scroll handler changes the category index, so the index subscriber
        /// does not scroll the list back.
        /// </summary>
        private bool _isScrollChangedByScrolling;

        private readonly PtClipartObjectProperty _ptClipartObjectProperty;
        private PtObjectColorProperty _colorProperty;

        public override string Header => Resource.ELblObjPnlSymbolSymbol;
        public override PtObjectType ObjectType => PtObjectType.ClipArt;

        public ReactiveProperty<bool> IsProgressRingVisible { get; }
        public ObservableCollection<string> ClipartCategoryNames { get; }
        public ObservableCollection<ClipartCategoryPreviews> ClipartCategoryPreviewsCollection { get; }

        public ObservableCollectionExtended<ObjectColor> ObjectColorList { get; private set; }
        public ReactiveProperty<ObjectColor> SelectedObjectBrushColor { get; private set; }
        public ReactiveProperty<bool> IsObjectColorVisible { get; private set; }

        public ReactiveProperty<int> SelectedClipartCategoryNamesIndex { get; }
        /// <summary>
        /// The setter notifies even when the value is unchanged, so the view can be sent to the
        /// same row again.
        /// </summary>
        public int VerticalOffsetToScroll
        {
            get => _verticalOffsetToScroll;
            set
            {
                _verticalOffsetToScroll = value;
                RaisePropertyChanged(nameof(VerticalOffsetToScroll));
            }
        }

        public DelegateCommand<ScrollChangedEventArgs> ScrollChangedCommand { get; }

        public DelegateCommand<ISelectableItemPreview> ButtonCommand { get; }

        public ClipArtPropertyViewModel(IDirectoryPathService directoryPathService, ILbxFactoryService lbxFactoryService) : base(false)
        {
            _lockCategoryNames = new object();
            _lockPreviewsCollection = new object();

            // Starts visible and is hidden once the property reports that a preview image was
            // created.
            IsProgressRingVisible = new ReactiveProperty<bool>(true).AddTo(_disposables);

            // The lambda reads _ptClipartObjectProperty only when it runs, so the field can be
            // assigned after the command is built.
            ButtonCommand = new DelegateCommand<ISelectableItemPreview>(
                item =>
                {
                    _ptClipartObjectProperty.ClipartProperty = item.ExportToObjectProperty();
                });

            // プロパティ
            _ptClipartObjectProperty = new PtClipartObjectProperty().AddTo(_disposables);

            _ptClipartObjectProperty.PreviewImageCreated += PreviewImageCreatedHandler;
            _disposables.Add(Disposable.Create(() =>
            {
                _ptClipartObjectProperty.PreviewImageCreated -= PreviewImageCreatedHandler;
            }));

            ClipartCategoryNames = _ptClipartObjectProperty.ClipartCategoryNames;
            // Lets the collection be changed off the UI thread, since WPF takes the given lock
            // while reading it; Load receives the same lock objects, so both sides share them.
            BindingOperations.EnableCollectionSynchronization(ClipartCategoryNames, _lockCategoryNames);

            ClipartCategoryPreviewsCollection = _ptClipartObjectProperty.ClipartCategoryPreviewsCollection;
            BindingOperations.EnableCollectionSynchronization(ClipartCategoryPreviewsCollection, _lockPreviewsCollection);

            _ptClipartObjectProperty.Load(directoryPathService, lbxFactoryService, _lockCategoryNames, _lockPreviewsCollection);

            // バインド
            SelectedClipartCategoryNamesIndex = new ReactiveProperty<int>(0, ReactivePropertyMode.None).AddTo(_disposables);

            // Each new selected row index from the model scrolls the preview list to that row.
            _ptClipartObjectProperty.ObserveProperty(x => x.SelectedClipartRowIndex)
                .Subscribe(x =>
                {
                    VerticalOffsetToScroll = x;
                })
                .AddTo(_disposables);

            ScrollChangedCommand = new DelegateCommand<ScrollChangedEventArgs>(
            e =>
            {
                // Truncates the offset to a row. For example, an offset of 3.7 reads row 3, and
                // that row's category name is looked up in ClipartCategoryNames and selected.
                int verticalOffset = (int)e.VerticalOffset;
                if ((0 <= verticalOffset) && (verticalOffset < ClipartCategoryPreviewsCollection.Count))
                {
                    string categoryName = ClipartCategoryPreviewsCollection[verticalOffset].CategoryName;
                    // IndexOf returns -1 for a name that is not in the list; the subscriber then
                    // only clears the flag.
                    int index = ClipartCategoryNames.IndexOf(categoryName);
                    _isScrollChangedByScrolling = true;
                    SelectedClipartCategoryNamesIndex.Value = index;
                }
            });

            // クリップアートカテゴリの選択項目が変更されたときに，表示位置を変更
            SelectedClipartCategoryNamesIndex.Subscribe(x =>
            {
                // With ReactivePropertyMode.None every assignment reaches this subscriber, even
                // one that repeats the current value, so the next set always clears the flag; the
                // subscriber is also not called when it is first attached.
                if(_isScrollChangedByScrolling)
                {
                    _isScrollChangedByScrolling = false;
                    return;
                }

                // An index out of range, including -1, leaves the scroll position unchanged.
                if ((0 <= x) && (x < ClipartCategoryNames.Count))
                {
                    string selectedCategoryName = ClipartCategoryNames[x];
                    // For example, choosing the second category name scrolls to the first preview
                    // row whose CategoryName equals that name.
                    VerticalOffsetToScroll = ClipartCategoryPreviewsCollection.FindIndex(a => a.CategoryName == selectedCategoryName);
                }
            });
        }

        private readonly object _lockCategoryNames;
        private readonly object _lockPreviewsCollection;

        /// <summary>
        /// Raised once previews are ready; it hides the progress ring.
        /// </summary>
        private void PreviewImageCreatedHandler(object sender, EventArgs e)
        {
            IsProgressRingVisible.Value = false;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext.Parameters["LbxObjectHandler"] is ILbxObjectHandler lbxObjectHandler)
            {
                // Lets the clip art property follow the objects selected through the handler.
                _ptClipartObjectProperty.SubscribeSelectedObjectChanged(lbxObjectHandler);
            }

            // UndoManager
            if (navigationContext.Parameters["UndoManager"] is IUndoManager undoManager)
            {
                _ptClipartObjectProperty.SetUndoManager(undoManager);
            }

            // カラー設定
            if (navigationContext.Parameters["ColorProperty"] is PtObjectColorProperty colorProperty)
            {
                // Without this parameter, the colour property kept from an earlier navigation is
                // used.
                _colorProperty = colorProperty;
            }

            ObjectColorList = _colorProperty.ObjectSupportColors;
            // Two-way bindings to the colour property, tied to _disposables.
            SelectedObjectBrushColor = _colorProperty.ToReactivePropertyAsSynchronized(
                x => x.ObjectBrushColor
            ).AddTo(_disposables);

            IsObjectColorVisible = _colorProperty.ToReactivePropertyAsSynchronized(
                x => x.IsObjectColorVisible
            ).AddTo(_disposables);

            // These properties have private setters that raise no notification, so the view is
            // told here after they are replaced.
            RaisePropertyChanged(nameof(ObjectColorList));
            RaisePropertyChanged(nameof(SelectedObjectBrushColor));
            RaisePropertyChanged(nameof(IsObjectColorVisible));
        }
    }
}
