/*
 * Drives the cell property panel: it binds the cell's content type to a selectable list and shows
 * only the child property tabs that suit that content type. On navigation it reads the cell
 * property, the selection handler, the undo manager and the region manager from the navigation
 * parameters, then loads six child property views into one tab region. ContentChangeHandler later
 * walks the view models behind those views, hides and deselects every tab, and turns on the ones
 * that match the content type. It runs again each time the table's selected objects change, and
 * that handler is detached through _disposables.
 */
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using Prism.Common;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class CellPropertyViewModel : ObjectPropertyViewModel
    {
        public override string Header => Resource.ELblObjPnlCellCell;

        public override PtObjectType ObjectType => PtObjectType.Cell;

        public IRegionManager RegionManager { get; private set; }
        /// <summary>
        /// Two-way link to the cell's Content: a model value becomes the matching entry of
        /// CellContentList, and a null selection writes null back to the model.
        /// </summary>
        public ReactiveProperty<LocalizedEnum<CellContentType>> SelectedContent { get; private set; }
        public ObservableCollection<LocalizedEnum<CellContentType>> CellContentList { get; private set; }

        /// <summary>
        /// Name of the child tab region, used both to load the child views and to look them up
        /// again in ContentChangeHandler.
        /// </summary>
        private readonly string _controlRegionName = "ContentRegion_CellSettingTabControl";

        public CellPropertyViewModel() : base(false)
        {
        }

        /// <summary>
        /// Runs again on every selection change in the table, using the content type chosen at that
        /// moment; a null selection leaves every child tab hidden.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ContentChangeHandler(SelectedContent.Value?.ModelValue);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            PtCellObjectProperty cellProperty = navigationContext.Parameters["CellProperty"] as PtCellObjectProperty;

            CellContentList = cellProperty.CellContentList;

            // Binding
            SelectedContent = cellProperty.ToReactivePropertyAsSynchronized(
                x => x.Content,
                x => LocalizedEnum.From(CellContentList, x),
                x => x?.ModelValue
            ).AddTo(_disposables);

            if (navigationContext.Parameters["LbxObjectHandler"] is LbxViewBase.Wpf.Models.ILbxObjectHandler lbxObjectHandler)
            {
                lbxObjectHandler.SelectedObjsInTable.CollectionChanged += CollectionChanged;
                // Removes the handler when _disposables is disposed, so the shared selection
                // collection stops calling into this view model.
                _disposables.Add(Disposable.Create(() =>
                {
                    lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= CollectionChanged;
                }));
            }

            // UndoManager
            if (navigationContext.Parameters["UndoManager"] is LbxViewBase.Wpf.Models.IUndoManager undoManager)
            {
                cellProperty.SetUndoManager(undoManager);
            }

            // 子リージョンごとにコントロールをコンテンツに追加する.
            // そうしないとControlMenu.xamlが二重に表示されてしまう.
            if (navigationContext.Parameters["RegionManager"] is IRegionManager parentRegionManager)
            {
                // Kept so ContentChangeHandler can find the region; until it is set, the handler
                // returns without doing anything.
                RegionManager = parentRegionManager;
                parentRegionManager.RequestNavigate(_controlRegionName, "ImagePropertyView", navigationContext.Parameters);
                parentRegionManager.RequestNavigate(_controlRegionName, "ClipArtPropertyView", navigationContext.Parameters);
                parentRegionManager.RequestNavigate(_controlRegionName, "BarcodePropertyView", navigationContext.Parameters);
                parentRegionManager.RequestNavigate(_controlRegionName, "DateTimePropertyView", navigationContext.Parameters);
                parentRegionManager.RequestNavigate(_controlRegionName, "TextPropertyView", navigationContext.Parameters);
                parentRegionManager.RequestNavigate(_controlRegionName, "ArrangeTextPropertyView", navigationContext.Parameters);
            }

            // A null property name reports that every property changed, so the view rebinds
            // SelectedContent, CellContentList and RegionManager, whose setters raise no
            // notification of their own.
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// コンテンツが切り替わった時のコールバック関数
        /// </summary>
        /// <param name="type">切り替わりで表示するコントロールのタイプ</param>
        private void ContentChangeHandler(CellContentType? type)
        {
            if (RegionManager == null)
            {
                return;
            }

            // Collects the view model behind each UserControl that was loaded into the tab region.
            var childViews = RegionManager.Regions[_controlRegionName].Views.OfType<System.Windows.Controls.UserControl>()
                .Select(v => v.DataContext as IObjectPropertyViewModel)
                .ToList();

            //タブ表示はリセットしておく
            foreach (IObjectPropertyViewModel viewModel in childViews)
            {
                viewModel.TabItemIsVisible.Value = false;
                viewModel.TabItemIsSelected.Value = false;
            }

            // Null content leaves every tab hidden after the reset above.
            if (type == null)
            {
                return;
            }

            foreach (IObjectPropertyViewModel viewModel in childViews)
            {
                // The first matching case wins. For example, with DateTime content and one
                // selected cell, the text tab becomes visible but not selected, while the
                // date-time tab becomes visible and selected; with two selected cells both stay
                // hidden.
                switch (viewModel)
                {
                    case TextPropertyViewModel _ when type == CellContentType.Text:
                        viewModel.TabItemIsVisible.Value = true;
                        // セルが選択された状態でここに来るのでセル選択を優先
                        viewModel.TabItemIsSelected.Value = true;
                        break;
                    case TextPropertyViewModel _ when type == CellContentType.DateTime && _lbxObjectHandler.SelectedCells.Count == 1:
                        viewModel.TabItemIsVisible.Value = true;
                        break;
                    case ImagePropertyViewModel _ when type == CellContentType.Image:
                    case ClipArtPropertyViewModel _ when type == CellContentType.ClipArt:
                    case BarcodePropertyViewModel _ when type == CellContentType.Barcode:
                    case DateTimePropertyViewModel _ when type == CellContentType.DateTime:
                        // The image, clip art, barcode and date-time tabs appear only when exactly
                        // one cell is selected.
                        if (_lbxObjectHandler.SelectedCells.Count == 1)
                        {
                            viewModel.TabItemIsVisible.Value = true;
                            viewModel.TabItemIsSelected.Value = true;
                        }
                        break;
                }
            }
        }
    }
}
