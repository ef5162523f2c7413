/*
 * Keeps the clipart or symbol choice shown in a property panel in step with the selected label
 * objects, and applies a new choice back to them. Load fills the category names and preview rows
 * on a background task, guarding each collection with a lock from the caller, and raises
 * PreviewImageCreated when it is done. SubscribeSelectedObjectChanged must be called before edits
 * take effect. After that, selection changes refresh ClipartProperty and the highlighted preview
 * through UpdateProperties. Setting ClipartProperty rewrites or replaces the selected objects
 * under one undo point, and _isChangingClipartProperty keeps such edits from moving the selected
 * row.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using LbxViewBase.Wpf.Extension;
using LbxViewBase.Wpf.Models;
using LibLbx;
using Prism.Mvvm;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Model;

public class PtClipartObjectProperty:BindableBase, IDisposable
{
    private PtSelectableObjectProperty _clipartProperty;

    public PtSelectableObjectProperty ClipartProperty
    {
        get => _clipartProperty;
        set
        {
            // Equality compares only CategoryName and Index, so a value that differs only in Mode,
            // or in being a symbol rather than a clipart, counts as unchanged and is not applied.
            if (Equals(_clipartProperty, value))
            {
                return;
            }
            // The objects are changed first; SetProperty then stores the value and raises the
            // change notification.
            ChangeClipartProperty(value);
            SetProperty(ref _clipartProperty,value);
        }
    }

    public ObservableCollection<string> ClipartCategoryNames { get; } = new();
    public ObservableCollection<ClipartCategoryPreviews> ClipartCategoryPreviewsCollection { get; }
        = new();

    public int SelectedClipartRowIndex
    {
        get => _selectedClipartRowIndex;
        set
        {
            _selectedClipartRowIndex = value;
            RaisePropertyChanged(nameof(SelectedClipartRowIndex));
        }
    }

    public event EventHandler? PreviewImageCreated;

    /// <summary>
    /// The lock objects must be the ones the UI uses for these collections. lockPreviewsCollection
    /// is kept so that UpdateProperties can take the same lock. The method returns at once, and the
    /// results arrive later on a worker thread.
    /// </summary>
    public void Load(IDirectoryPathService directoryPathService,ILbxFactoryService lbxFactoryService,object lockCategoryNames,object lockPreviewsCollection)
    {
        _lockPreviewsCollection = lockPreviewsCollection;
        Task.Run(async () =>
        {
            var data = new PartPreviewRepository(
                directoryPathService,
                lbxFactoryService);

            var (categoryNames, categoryPreviews) =
                await data.CreateClipartDataAsync()
                    .ConfigureAwait(false);

            lock (lockCategoryNames)
            {
                ClipartCategoryNames.AddRange(categoryNames);
            }

            lock (lockPreviewsCollection)
            {
                ClipartCategoryPreviewsCollection.AddRange(categoryPreviews);
            }

            // Raised on the worker thread, after both collections have been filled.
            PreviewImageCreated?.Invoke(this, EventArgs.Empty);
        });
    }

    private void ChangeClipartProperty(PtSelectableObjectProperty changedProperty)
    {
        // Without a handler from SubscribeSelectedObjectChanged there is nothing to edit, so the
        // setter only stores the value.
        if (_lbxObjectHandler == null)
        {
            return;
        }
        _isChangingClipartProperty = true;

        // One undo point covers the whole edit; the per-object changes below run with undo
        // registration suppressed.
        _undoManager?.RegisterUndoPoint();
        var selectObjectList = new List<IPtObj>();
        var objList = ExtractPtClipartObject(_lbxObjectHandler.GetSelectedPtObjs());

        _undoManager.IgnoringRegisterUndoPointAction(() =>
        {
            // When the object and the property are the same kind, the object is edited in place;
            // when they differ, it is removed and an object of the other type is created.
            foreach (var obj in objList)
            {
                if (obj is IClipartObj && changedProperty is PtClipartProperty)
                {
                    UpdateObject(obj, changedProperty);
                }
                else if (obj is ISymbolObj && changedProperty is PtSymbolProperty)
                {
                    UpdateObject(obj, changedProperty);
                }
                else if (obj is IClipartObj && changedProperty is PtSymbolProperty)
                { 
                    ReplaceObject(obj,changedProperty);
                }
                else if (obj is ISymbolObj && changedProperty is PtClipartProperty)
                {
                    ReplaceObject(obj, changedProperty);
                }

                _lbxObjectHandler.SetModified(false);
            }
        });
        
        //選択状態を復元
        if (selectObjectList.Count > 0)
        {
            // Only objects recreated outside a table are collected here, so the new objects become
            // selected in place of the removed ones.
            _lbxObjectHandler.SelectedObjects.ClearAndAddRange(selectObjectList);
        }
        _isChangingClipartProperty = false;
        // Requests a redraw once every object has been changed.
        _lbxObjectHandler.IsRerenderRequired.Value = true;
        return;

        void ReplaceObject(IPtObj obj, PtSelectableObjectProperty changedProperty)
        {
            // Position and extra properties are read before RemoveObject so that the replacement
            // keeps them.
            var objPosition = obj.Position;
            var extra = obj.GetExtraProperty();
            _lbxObjectHandler.RemoveObject(obj);
            var selectedCells = _lbxObjectHandler.SelectedCells;
            // The target type is the opposite of the old one: a clipart becomes a symbol and a
            // symbol becomes a clipart.
            var objectType = obj is IClipartObj ? ObjectType.Symbol : ObjectType.Clipart;
            //表
            if (selectedCells.Count > 0)
            {

                // When table cells are selected, the new object is assigned to every selected cell
                // instead of being placed at the old position, and it is not added to the restored
                // selection.
                var newObj = _lbxObjectHandler.AddNewObject(objectType, true);
                UpdateObject(newObj, changedProperty, extra);
           
                foreach (var c in selectedCells)
                {
                    c.AssignObj(newObj);
                }
                _lbxObjectHandler.UpdateObjsInTableCollection();
            }
            else
            {
                var newObj = _lbxObjectHandler.AddNewObject(objectType, objPosition, false);
                UpdateObject(newObj, changedProperty, extra);
                selectObjectList.Add(newObj);
            }
        }
    }
    
    /// <summary>
    /// Stores the handler used by every later edit and listens to both selection collections; the
    /// unsubscription is registered so that Dispose detaches it.
    /// </summary>
    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;

        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
        }));
    }
    
    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    public void UpdateProperties(IPtObj obj)
    {
        switch(obj)
        {
            case IClipartObj ptCliparObj:
                // Writes the backing field directly rather than using the setter, so reading an
                // object's values never applies an edit back to it. Other object kinds leave the
                // field unchanged.
                _clipartProperty = new PtClipartProperty
                {
                    CategoryName = ptCliparObj.GetClipartProperty().CategoryName,
                    Index = ptCliparObj.GetClipartProperty().Index,
                    Mode = ptCliparObj.GetClipartProperty().Mode,
                };
                break;
            case ISymbolObj ptSymbolObj:
                _clipartProperty = new PtSymbolProperty
                {
                    CategoryName = ptSymbolObj.GetSymbolProperty().FontName,
                    Index = ptSymbolObj.GetSymbolProperty().Index,
                };
                break;
        }

        // Taken with the loader's lock, as the background task may still be adding previews.
        lock (_lockPreviewsCollection)
        {
            UpdateSelectedItem();
        }
        RaisePropertyChanged(nameof(ClipartProperty));
    }

    private void UpdateSelectedItem()
    {
        // Preview rows for classic cliparts carry a "Classic_" prefix, so the name is rewritten to
        // match; for example, category Animals in Classic mode looks for the row Classic_Animals.
        var selectedCategoryName = _clipartProperty.CategoryName;
        if (_clipartProperty is PtClipartProperty p && p.Mode == ClipartCategoryMode.Classic)
        {
            selectedCategoryName = "Classic_" + selectedCategoryName;
        }
        // Clears every item's highlight first so that at most one item stays selected.
        ClipartCategoryPreviewsCollection.SelectMany(x=>x.ClipartItemPreviews).ToList().ForEach(x=>x.IsSelected=false);
        var matchResult = ClipartCategoryPreviewsCollection.FirstOrDefault(x =>
            x.CategoryName == selectedCategoryName && 
            x.ClipartItemPreviews.Exists(a => a.Index == _clipartProperty.Index));
        // During an edit made from this panel the row index is left as it is; IndexOf gives -1
        // when no row matches.
        if (!_isChangingClipartProperty)
        {
            SelectedClipartRowIndex= ClipartCategoryPreviewsCollection.IndexOf(matchResult);   
        }

        var selectedItem = matchResult?.ClipartItemPreviews.FirstOrDefault(x => x.Index == _clipartProperty.Index);
        if (selectedItem != null)
        {
            selectedItem.IsSelected = true;
        }
    }

    private void SelectedObjectChangedHandler(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var clipartCollection = ExtractPtClipartObject(_lbxObjectHandler.GetSelectedPtObjs());
        // Only a single clipart or symbol in the selection updates the panel; with none or
        // several, it keeps its last values.
        if (clipartCollection.Count == 1)
        {
            var obj = clipartCollection[0];
            UpdateProperties(obj);
        }
    }
    
    private List<IPtObj> ExtractPtClipartObject(IList<IPtObj> collection)
    {
        return collection.Where(obj => obj is IClipartObj or ISymbolObj).ToList();
    }

    static void UpdateObject(IPtObj obj,PtSelectableObjectProperty p,ExtraProperty extraProperty=null)
    {
        // extraProperty is applied first, which carries settings over from a replaced object.
        if (extraProperty != null)
        {
            obj.SetExtraProperty(extraProperty);
        }
        if (obj is ISymbolObj symbolObj)
        {
            // The property object is disposed after SetSymbolProperty writes it back, and InitSize
            // then recalculates the size for the new symbol.
            using var s = symbolObj.GetSymbolProperty();
            s.FontName = p.CategoryName;
            s.Index = p.Index;
            symbolObj.SetSymbolProperty(s);
            symbolObj.InitSize();
        }

        if (obj is IClipartObj clipartObj)
        {
            using var c = clipartObj.GetClipartProperty();
            c.Index = p.Index;
            // Reverses the prefix added for classic rows: Classic_Animals becomes category Animals
            // in Classic mode, and any other name is a PrinoRa category.
            if (p.CategoryName.StartsWith("Classic_"))
            {
                c.CategoryName = p.CategoryName.Replace("Classic_", "");
                c.Mode = ClipartCategoryMode.Classic;
            }
            else
            {
                c.CategoryName = p.CategoryName;
                c.Mode = ClipartCategoryMode.PrinoRa;
            }
            clipartObj.SetClipartProperty(c);
            clipartObj.InitSize();
        }
    }

    private int _selectedClipartRowIndex;

    private ILbxObjectHandler? _lbxObjectHandler;
    private IUndoManager? _undoManager;
    //プロパティパネルで内容を変更した場合は無視する。
    private bool _isChangingClipartProperty;
    /// <summary>
    /// Replaced by the caller's lock in Load; until then, UpdateProperties locks this private
    /// object.
    /// </summary>
    private object _lockPreviewsCollection = new();
    
    /// <summary>
    /// Holds the unsubscription registered by SubscribeSelectedObjectChanged.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    public void Dispose()
    {
        _disposables.Dispose();
    }
}
