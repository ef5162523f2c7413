/*
 * Backs a panel with two tabs. The first lists the label's objects in reverse GetPtObjects order
 * and keeps them in sync with the object handler's selection; the second lists favorites from the
 * favorite service. The handler and layout property arrive as navigation parameters in
 * OnNavigatedTo, which subscribes to handler events and registers their removal in the shared
 * disposables, so Dispose detaches them. Selection flows both ways, and two flags stop the
 * handler's change events from rebuilding the list while this class is itself changing the
 * selection or z-order. Favorite commands call the service, and the favorites are rebuilt whenever
 * FavoriteItemChangedEvent is published.
 */
using LibLbx;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Behaviors;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Events;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;

namespace PrinoRa.Wpf.ViewModels;

public class ObjectListViewModel : BindableBase, INavigationAware, IDisposable, Prism.Navigation.IDestructible
{
    /// <summary>
    /// Index of the favorites tab within SelectedTabIndex; ShowFavoritesTab switches to it after an
    /// object is added to favorites.
    /// </summary>
    private const int FavoritesTabIndex = 1;

    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Set in OnNavigatedTo. UpdateObjectOrderList, UpdateSelectedObjects and WillReorder read it
    /// without a null check, so a navigation must supply it first.
    /// </summary>
    private ILbxObjectHandler _lbxObjectHandler;
    private PtObjectLayoutProperty _ptObjectLayoutProperty;
    private readonly IFavoriteObjectService? _favoriteObjectService;
    /// <summary>
    /// True while MoveZOrder runs, so the selection and z-order events raised by the move do not
    /// rebuild the list partway through; Reorder rebuilds it once afterwards.
    /// </summary>
    private bool _isReorderingObjectOrderList;
    /// <summary>
    /// True while UpdateSelectedObjects writes the handler's selection, so SelectedObjectsChanged
    /// does not rebuild ObjectOrderList from a change this class has just made.
    /// </summary>
    private bool _isUpdatingSelectedObjects;

    public ObservableCollectionExtended<ObjectPreviewData> ObjectOrderList { get; } = [];
    public ObservableCollection<FavoritePreviewData> FavoriteItemList { get; } = [];

    public DelegateCommand<ListReorderRequest?> ReorderCommand { get; }
    public DelegateCommand AddToFavoriteCommand { get; }
    public DelegateCommand InsertFavoritesCommand { get; }
    public DelegateCommand RemoveFavoritesCommand { get; }
    public DelegateCommand<FavoritePreviewData?> BeginRenameFavoriteCommand { get; }
    public DelegateCommand<FavoritePreviewData?> CommitRenameFavoriteCommand { get; }
    public DelegateCommand<FavoritePreviewData?> CancelRenameFavoriteCommand { get; }
    public DelegateCommand<ListReorderRequest?> ReorderFavoriteCommand { get; }

    public ReactiveProperty<int> SelectedTabIndex { get; } = new(0);

    public ObjectListViewModel(IFavoriteObjectService favoriteObjectService, IEventAggregator eventAggregator)
    {
        _favoriteObjectService = favoriteObjectService;
        // CanExecute rejects null requests and drops that leave the order unchanged, which is why
        // Execute can use the null-forgiving request.
        ReorderCommand = new DelegateCommand<ListReorderRequest?>(
            request => Reorder(request!.DropIndex),
            request => request is not null && WillReorder(request.DropIndex));
        AddToFavoriteCommand = new DelegateCommand(ExecuteAddToFavorite, CanAddToFavorite);
        InsertFavoritesCommand = new DelegateCommand(ExecuteInsertSelectedFavorites);
        RemoveFavoritesCommand = new DelegateCommand(ExecuteRemoveSelectedFavorites);
        BeginRenameFavoriteCommand = new DelegateCommand<FavoritePreviewData?>(BeginRenameFavorite);
        CommitRenameFavoriteCommand = new DelegateCommand<FavoritePreviewData?>(CommitRenameFavorite);
        CancelRenameFavoriteCommand = new DelegateCommand<FavoritePreviewData?>(CancelRenameFavorite);
        ReorderFavoriteCommand = new DelegateCommand<ListReorderRequest?>(ReorderFavorite, WillReorderFavorite);
        // Any favorite change published through the aggregator rebuilds FavoriteItemList. The
        // subscription token is disposed along with the handler subscriptions.
        eventAggregator.GetEvent<FavoriteItemChangedEvent>().Subscribe(RefreshFavoriteList).AddTo(_disposables);
    }

    // Prism releases region view models through IDestructible only.
    public void Destroy() => Dispose();

    public void Dispose()
    {
        _disposables.Dispose();
    }

    #region Event Handler
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Unsubscription uses the captured handler variable rather than the field, so the object
        // that was subscribed is the one that gets detached at Dispose.
        if (navigationContext.Parameters["LbxObjectHandler"] is ILbxObjectHandler handler)
        {
            _lbxObjectHandler = handler;
            _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectsChanged;
            _lbxObjectHandler.ObjectsZOrderChanged += ObjectsZOrderChanged;
            _lbxObjectHandler.ObjectResizeStop += SelectedObjectResizeStopHandler;
            _lbxObjectHandler.LabelSizeMayChanged += LabelSizeMayChangedHandler;
            _lbxObjectHandler.PropertyChanged += HandlerPropertyChanged;
            _disposables.Add(Disposable.Create(() =>
            {
                handler.SelectedObjects.CollectionChanged -= SelectedObjectsChanged;
                handler.ObjectsZOrderChanged -= ObjectsZOrderChanged;
                handler.ObjectResizeStop -= SelectedObjectResizeStopHandler;
                handler.LabelSizeMayChanged -= LabelSizeMayChangedHandler;
                handler.PropertyChanged -= HandlerPropertyChanged;
            }));
        }
        if (navigationContext.Parameters["PtObjectLayoutProperty"] is PtObjectLayoutProperty objLayout)
        {
            _ptObjectLayoutProperty = objLayout;
        }
        // Both lists are rebuilt on every navigation. UpdateObjectOrderList reads the handler
        // field, so this or an earlier navigation must have supplied a handler.
        UpdateObjectOrderList();
        RefreshFavoriteList();
    }
    #endregion

    #region Methods

    private void UpdateObjectOrderList()
    {
        // The list is rebuilt from scratch. Each object, taken in reverse GetPtObjects order, is
        // marked selected if the handler's selection holds an equal object and gets
        // UpdateSelectedObjects as its callback. Items are collected first and then added in one
        // AddRange call.
        ObjectOrderList.Clear();
        var items = new List<ObjectPreviewData>();
        foreach (var item in _lbxObjectHandler.Lbx.GetPtObjects().Reverse())
        {
            var isSelected = _lbxObjectHandler.SelectedObjects.Any(x => x.Equals(item));
            items.Add(new ObjectPreviewData(item, isSelected, UpdateSelectedObjects));
        }
        ObjectOrderList.AddRange(items);
        RaisePropertyChanged();
    }

    /// <summary>
    /// Pushes the list's checked items into the handler's selection. The work is queued on the
    /// dispatcher, so it runs after the current UI work.
    /// </summary>
    public void UpdateSelectedObjects()
    {
        if (ObjectOrderList.Count == 0)
        {
            return;
        }
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            var selected = ObjectOrderList.Where(static x => x.IsSelected).Select(static x => x.Object).ToList();

            // No checked items leaves the handler untouched. A selection with the same count whose
            // items are all in the handler's selection is skipped, which avoids a redraw and a
            // focus change.
            if (selected.Count > 0)
            {
                var isSameSelection = selected.Count == _lbxObjectHandler.SelectedObjects.Count
                    && selected.All(obj => _lbxObjectHandler.SelectedObjects.Any(selectedObj => obj.Equals(selectedObj)));
                if (!isSameSelection)
                {
                    try
                    {
                        _isUpdatingSelectedObjects = true;
                        // Cells are cleared along with the object selection being replaced. The
                        // flag set above keeps the resulting collection events from rebuilding
                        // ObjectOrderList.
                        _lbxObjectHandler.SelectedCells.Clear();
                        _lbxObjectHandler.SelectedObjects.ClearAndAddRange(selected);
                    }
                    finally
                    {
                        _isUpdatingSelectedObjects = false;
                    }
                    // After the write, the handler is switched to the object-selection state and
                    // asked to redraw, and then focus returns to the view.
                    _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.SelectedObjects;
                    _lbxObjectHandler.IsRerenderRequired.Value = true;
                    FocusView();
                }
            }
        });
    }

    /// <summary>
    /// Rebuilds the list when the handler's selection changes from elsewhere. It also re-queries
    /// Add to favorite, which depends on there being a selection.
    /// </summary>
    private void SelectedObjectsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_isReorderingObjectOrderList || _isUpdatingSelectedObjects)
        {
            return;
        }
        UpdateObjectOrderList();
        AddToFavoriteCommand.RaiseCanExecuteChanged();
    }

    private void ObjectsZOrderChanged(object? sender, EventArgs e)
    {
        if (_isReorderingObjectOrderList)
        {
            return;
        }
        UpdateObjectOrderList();
    }

    /// <summary>
    /// Resizing an object, and a possible label size change, both rebuild every entry in the list.
    /// </summary>
    private void SelectedObjectResizeStopHandler(object? sender, ObjectResizeEventArgs e)
    {
        UpdateObjectOrderList();
    }

    private void LabelSizeMayChangedHandler(object? sender, EventArgs e)
    {
        UpdateObjectOrderList();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Always true, so Prism reuses this instance for every navigation to this view.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void FocusView()
    {
        _lbxObjectHandler?.FocusView();
    }

    #endregion

    #region Move Object Order List
    /// <summary>
    /// Moves the selected objects through MoveZOrder. dstIndex is checked against positions in the
    /// reversed list, and WillReorder filters out no-op drops. The list is rebuilt once, after the
    /// flag is cleared.
    /// </summary>
    internal void Reorder(int dstIndex)
    {
        if (!WillReorder(dstIndex))
        {
            return;
        }

        try
        {
            _isReorderingObjectOrderList = true;
            _ptObjectLayoutProperty.MoveZOrder(dstIndex);
        }
        finally
        {
            _isReorderingObjectOrderList = false;
        }

        UpdateObjectOrderList();
    }

    internal bool WillReorder(int dstIndex)
    {
        // Selected objects are located in the reversed object array, the same order
        // ObjectOrderList shows. If nothing is selected, or any selected object is not found, the
        // result is false.
        var allItems = _lbxObjectHandler.Lbx.GetPtObjects().Reverse().ToArray();
        var selectedIndexes = _lbxObjectHandler.SelectedObjects
            .Select(s => Array.FindIndex(allItems, i => i.Equals(s)))
            .ToArray();

        if (selectedIndexes.Length == 0 || selectedIndexes.Any(index => index < 0))
        {
            return false;
        }

        var previousMinIndex = selectedIndexes.Min();
        var previousMaxIndex = selectedIndexes.Max();
        // When the span from min to max has more slots than there are selected items, the
        // selection has gaps, so any drop gathers it and counts as a change. Example: indexes 1
        // and 3 give 2 <= 3 - 1, so the result is true.
        if (selectedIndexes.Length <= previousMaxIndex - previousMinIndex)
        {
            return true;
        }

        // A contiguous selection dropped inside itself, or just after its last item, stays where
        // it is. Example: indexes 2 to 4 reject drops at 2 through 5 and accept drops at 1 or 6.
        return !(previousMinIndex <= dstIndex && dstIndex <= previousMaxIndex + 1);
    }

    #endregion

    #region Favorite Object

    public void RefreshFavoriteList()
    {
        // Selection is carried across the rebuild by name, compared ordinally. An item whose name
        // changed, or one that was removed, loses it.
        var selectedNames = new HashSet<string>(
            FavoriteItemList.Where(static f => f.IsSelected).Select(static f => f.Name),
            StringComparer.Ordinal
        );
        FavoriteItemList.Clear();
        foreach (var favorite in _favoriteObjectService!.GetItems())
        {
            var item = new FavoritePreviewData(favorite)
            {
                IsSelected = selectedNames.Contains(favorite.Name)
            };
            FavoriteItemList.Add(item);
        }
    }

    public void ShowFavoritesTab()
    {
        SelectedTabIndex.Value = FavoritesTabIndex;
    }

    private bool CanAddToFavorite()
    {
        // Requires a handler with at least one selected object that is not in text editing. With
        // no handler yet, the null-conditional makes the comparison false.
        return _lbxObjectHandler?.SelectedObjects.Count > 0 && !_lbxObjectHandler.IsTextEditingState;
    }

    private void HandlerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only CurrentState changes are watched here, so CanExecute is re-queried whenever the
        // handler's state changes.
        if (e.PropertyName == nameof(ILbxObjectHandler.CurrentState))
        {
            AddToFavoriteCommand.RaiseCanExecuteChanged();
        }
    }

    private void ExecuteAddToFavorite()
    {
        var item = FavoriteObjectFactory.CreateFromSelection(_lbxObjectHandler);
        // A null result from the factory leaves the favorites unchanged; otherwise the item is
        // stored and the favorites tab is shown.
        if (item == null)
        {
            return;
        }
        _favoriteObjectService!.Add(item);
        ShowFavoritesTab();
    }

    private void ExecuteInsertSelectedFavorites()
    {
        var selected = GetSelectedFavorites();
        InsertFavorites(selected);
    }

    private void ExecuteRemoveSelectedFavorites()
    {
        // The service removes favorites by name, so only the names of the checked items are
        // passed.
        var names = GetSelectedFavorites().Select(static f => f.Name).ToList();
        if (names.Count == 0)
        {
            return;
        }
        _favoriteObjectService!.Remove(names);
    }

    private List<FavoritePreviewData> GetSelectedFavorites()
    {
        return FavoriteItemList.Where(static f => f.IsSelected).ToList();
    }

    private void InsertFavorites(List<FavoritePreviewData> favorites)
    {
        if (_lbxObjectHandler == null || favorites.Count == 0)
        {
            return;
        }
        // Each favorite's drag payload is used as the insertion data. Favorites with no payload
        // are skipped, which is why the list is passed with the null-forgiving operator.
        var items = favorites
            .Select(static f => ((IExternalDragPayloadProvider)f).GetExternalDragPayload())
            .Where(static bytes => bytes != null)
            .ToList();
        if (items.Count > 0)
        {
            _lbxObjectHandler.InsertFavoritesAtEnd(items!);
        }
    }

    private void BeginRenameFavorite(FavoritePreviewData? item)
    {
        if (item == null)
        {
            return;
        }

        // Only one favorite is edited at a time. Every edit ends and every selection clears before
        // the chosen item starts editing, with its edit text seeded from its current name.
        foreach (var f in FavoriteItemList)
        {
            f.IsEditing = false;
            f.IsSelected = false;
        }

        item.EditingName = item.Name;
        item.IsEditing = true;
    }

    private void CommitRenameFavorite(FavoritePreviewData? item)
    {
        if (item == null || !item.IsEditing)
        {
            return;
        }
        // Editing ends before Rename is called with the old and new names. A repeated commit on an
        // item that is no longer editing is ignored.
        item.IsEditing = false;
        _favoriteObjectService!.Rename(item.Name, item.EditingName);
    }

    private void CancelRenameFavorite(FavoritePreviewData? item)
    {
        if (item != null)
        {
            item.IsEditing = false;
        }
    }

    private void ReorderFavorite(ListReorderRequest? request)
    {
        if (request?.DraggedItems == null)
        {
            return;
        }
        // Dragged items that are not favorites are ignored, and the service moves the rest by name
        // to DropIndex.
        var names = request.DraggedItems.OfType<FavoritePreviewData>()
            .Select(static f => f.Name)
            .ToList();
        _favoriteObjectService!.Reorder(names, request.DropIndex);
    }

    private bool WillReorderFavorite(ListReorderRequest? request)
    {
        if (request?.DraggedItems == null || FavoriteItemList.Count == 0)
        {
            return false;
        }

        // This uses the same test as WillReorder, applied to the favorites list. Dragged items not
        // found in the list are dropped, and an empty result means there is nothing to move.
        var selectedIndexes = request.DraggedItems.OfType<FavoritePreviewData>()
            .Select(d => FavoriteItemList.IndexOf(d))
            .Where(static i => i >= 0)
            .ToArray();

        if (selectedIndexes.Length == 0)
        {
            return false;
        }

        var previousMinIndex = selectedIndexes.Min();
        var previousMaxIndex = selectedIndexes.Max();
        var dstIndex = request.DropIndex;

        if (selectedIndexes.Length <= previousMaxIndex - previousMinIndex)
        {
            return true;
        }

        // sorted selection nop
        if (previousMinIndex <= dstIndex && dstIndex <= previousMaxIndex + 1)
        {
            return false;
        }

        return true;
    }

    #endregion
}
