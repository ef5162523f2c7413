/*
 * Keeps the frame picker in step with the frame objects selected on the canvas. Load fills the
 * category names and previews on a background task, taking the caller's locks.
 * SubscribeSelectedObjectChanged supplies the object handler. When the selection then holds
 * exactly one frame, that frame's category and style are read back, the matching preview is marked
 * and its row index is published. Setting FrameProperty writes category and style to every
 * selected frame, after registering an undo point if SetUndoManager supplied one, and does nothing
 * to frames until a handler is subscribed.
 */
using LibLbx;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Services;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using PrinoRa.Wpf.Model.DisplayModel;

namespace PrinoRa.Wpf.Model;

public class PtFrameObjectProperty : BindableBase, IDisposable
{
    public ObservableCollection<LocalizedEnum<FrameCategoryId>> FrameCategoryNames { get; } = new();

    public ObservableCollection<FrameCategoryPreviews> FrameCategoryPreviewsCollection { get; } = new();

    /// <summary>
    /// Equality is by value (category and index), so assigning a new instance with the same two
    /// values is ignored. Otherwise the frames are updated before the new value is stored and
    /// announced.
    /// </summary>
    public PtFrameProperty FrameProperty
    {
        get => _frameProperty;
        set
        {
            if (Equals(_frameProperty, value))
                return;
            ChangeFrameProperty(value);
            SetProperty(ref _frameProperty, value);
        }
    }

    /// <summary>
    /// This holds -1 when no preview row matches the current frame, because IndexOf is then given
    /// null.
    /// </summary>
    public int SelectedFrameRowIndex
    {
        get => _selectedFrameRowIndex;
        set
        {
            if (Equals(_selectedFrameRowIndex, value))
                return;
            SetProperty(ref _selectedFrameRowIndex, value);
        }
    }

    private int _selectedFrameRowIndex;

    private PtFrameProperty _frameProperty = new();

    /// <summary>
    /// The task is not awaited, so Load returns before either collection is filled. The preview
    /// lock is kept so UpdateProperties later guards the same collection the task is writing to.
    /// Category names are added first, before the await on the frame data.
    /// </summary>
    public void Load(IDirectoryPathService directoryPathService, ILbxFactoryService lbxFactoryService,
        object lockCategoryNames, object lockPreviewsCollection)
    {
        _lockPreviewsCollection = lockPreviewsCollection;
        _ = Task.Run(async () =>
        {
            var partPreviewRepository = new PartPreviewRepository(directoryPathService, lbxFactoryService);
            lock (lockCategoryNames)
            {
                FrameCategoryNames.AddRange(LocalizedEnum.CreateList(partPreviewRepository.FrameCategoryList));
            }

            var frameList = await partPreviewRepository.CreateFrameDataAsync().ConfigureAwait(false);

            lock (lockPreviewsCollection)
            {
                FrameCategoryPreviewsCollection.AddRange(frameList);
            }
        });
    }

    public PtFrameObjectProperty()
    {
    }

    /// <summary>
    /// The flag stays raised around the writes, so UpdateSelectedItem, if reached meanwhile, leaves
    /// SelectedFrameRowIndex unchanged. A single rerender is requested after all frames are
    /// written.
    /// </summary>
    private void ChangeFrameProperty(PtFrameProperty ptProperty)
    {
        if (_lbxObjectHandler is null)
            return;
        _isChangingFrameProperty = true;
        _undoManager?.RegisterUndoPoint();

        ExtractPtFrameObject(_lbxObjectHandler.SelectedObjects).ForEach(frame =>
        {
            using var property = frame.GetFrameProperty();
            property.Category = ptProperty.FrameCategory.ToPtFrameCategory();
            property.Style = ptProperty.FrameIndex;
            frame.SetFrameProperty(property);
        });

        _isChangingFrameProperty = false;
        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    private readonly CompositeDisposable _disposable = new();

    /// <summary>
    /// The unsubscription is placed in _disposable, so Dispose detaches the handler. Calling this
    /// twice attaches the handler twice.
    /// </summary>
    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _disposable.Add(
            Disposable.Create(() => _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler));
    }

    public void SetUndoManager(LbxViewBase.Wpf.Models.IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    public void Dispose()
    {
        _disposable.Dispose();
    }

    /// <summary>
    /// This writes the backing field rather than the FrameProperty setter. Going through the setter
    /// would run ChangeFrameProperty, writing the same values back to the frames and registering an
    /// undo point. The change is then announced by hand.
    /// </summary>
    private void UpdateProperties(IFrameObj frameObj)
    {
        _frameProperty = new PtFrameProperty
        {
            FrameCategory = frameObj.GetFrameProperty().Category.ToFrameCategory(),
            FrameIndex = frameObj.GetFrameProperty().Style
        };
        // Taken with the loader's lock, as the background task may still be adding previews.
        lock (_lockPreviewsCollection)
        {
            UpdateSelectedItem();
        }

        RaisePropertyChanged(nameof(FrameProperty));
    }

    /// <summary>
    /// All previews are unmarked first, so only one item is selected afterwards. For example, with
    /// category C and style 3, the first row named C.ToUIString() that has an item with Index 3
    /// becomes the row index, and that item is marked. If no row qualifies, the index becomes -1
    /// and nothing is marked.
    /// </summary>
    private void UpdateSelectedItem()
    {
        foreach (var preview in FrameCategoryPreviewsCollection.SelectMany(x => x.FrameItemPreviews))
        {
            preview.IsSelected = false;
        }


        var categoryPreviews = FrameCategoryPreviewsCollection.FirstOrDefault(x =>
            x.CategoryName == _frameProperty.FrameCategory.ToUIString() &&
            x.FrameItemPreviews.Exists(a => a.Index == _frameProperty.FrameIndex));

        if (!_isChangingFrameProperty)
            SelectedFrameRowIndex = FrameCategoryPreviewsCollection.IndexOf(categoryPreviews);

        var matchedItem =
            categoryPreviews?.FrameItemPreviews.FirstOrDefault(x => x.Index == _frameProperty.FrameIndex);
        if (matchedItem is not null)
            matchedItem.IsSelected = true;
    }

    /// <summary>
    /// Only a selection with exactly one frame updates the panel. With zero frames or several, the
    /// previous values stay shown.
    /// </summary>
    private void SelectedObjectChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        var matchFrames = ExtractPtFrameObject(sender as ObservableCollection<IPtObj>);

        if (matchFrames.Count == 1)
        {
            var frameObj = matchFrames[0];
            UpdateProperties(frameObj);
        }
    }

    /// <summary>
    /// This keeps only the frame objects, in selection order.
    /// </summary>
    private List<IFrameObj> ExtractPtFrameObject(Collection<IPtObj>? collection) =>
        collection!.OfType<IFrameObj>().ToList();


    private ILbxObjectHandler? _lbxObjectHandler;
    private LbxViewBase.Wpf.Models.IUndoManager? _undoManager;
    private bool _isChangingFrameProperty;
    /// <summary>
    /// This starts as a private object and is replaced by the caller's lock in Load.
    /// </summary>
    private object _lockPreviewsCollection = new();
}

/// <summary>
/// Value-equal pair of frame category and style index. The FrameProperty setter uses it to skip
/// assignments that change nothing, and the hash combines the same two fields.
/// </summary>
public class PtFrameProperty : BindableBase, IEquatable<PtFrameProperty>
{
    public FrameCategoryId FrameCategory { get; set; }

    public int FrameIndex { get; set; }

    public PtFrameProperty()
    {
    }

    /// <summary>
    /// This copy constructor copies both fields, so edits to the copy do not reach the original.
    /// </summary>
    public PtFrameProperty(PtFrameProperty original)
    {
        FrameCategory = original.FrameCategory;
        FrameIndex = original.FrameIndex;
    }

    public override bool Equals(object? obj) => Equals(obj as PtFrameProperty);


    public bool Equals(PtFrameProperty? other) =>
        other is not null && FrameCategory == other.FrameCategory && FrameIndex == other.FrameIndex;

    public override int GetHashCode() => HashCode.Combine(FrameCategory, FrameIndex);
}
