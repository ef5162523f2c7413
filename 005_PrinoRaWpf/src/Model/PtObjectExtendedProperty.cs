/*
 * Mirrors the extended settings of the first selected object (name, edit and move locks,
 * out-of-bounds transfer, thousand separator) into bindable properties and writes user changes
 * back. The handler's two selection collections and its text-changed stream all lead to
 * UpdateProperties, which fills the backing fields straight from the object's extra property and
 * the document's transfer script, then raises change notification for every property at once.
 * Setters push changes to the object through EditPtObject, which registers an undo point first;
 * separator changes rewrite the transfer script in the summary information instead.
 * SubscribeSelectedObjectChanged must run before any setter that reaches the handler, and Dispose
 * undoes that subscription.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using LbxViewBase.Wpf.Models;
using LibLbx;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

public class PtObjectExtendedProperty : BindableBase, IDisposable
{
    private string? _objectName;
    private bool _isLockEditChecked;
    private bool _isLockEditEnabled;
    private bool _isLockMoveChecked;
    private bool _isAllowOutOfBoundsTransfer;
    private bool _isThousandSeparatorEnabled;
    private PtObjectType _currentObjectType = PtObjectType._Unknown;
    private bool _isThousandSeparatorChecked;
    private LocalizedEnum<SeparatorCharactersId> _selectedSeparatorCharacters;

    /// <summary>
    /// Set only by SubscribeSelectedObjectChanged; null until then, which makes EditPtObject and
    /// the separator methods return without doing anything.
    /// </summary>
    private ILbxObjectHandler? _lbxObjectHandler;
    private IUndoManager? _undoManager;
    /// <summary>
    /// The last object seen by UpdateProperties, kept only for a reference comparison that decides
    /// whether SelectedObjectActuallyChanged fires.
    /// </summary>
    private IPtObj? _previousSelectedObj;

    /// <summary>
    /// Holds the text-changed subscription and the action that detaches both collection handlers,
    /// so one Dispose call releases all of them.
    /// </summary>
    private readonly CompositeDisposable _disposable = [];

    public string? ObjectName
    {
        get => _objectName;
        set
        {
            if (_objectName == value)
            {
                return;
            }

            // The object is updated before SetProperty notifies bindings, and the equality check
            // above keeps an unchanged value from creating an undo point.
            ChangeObjectName(value);
            SetProperty(ref _objectName, value);
            _lbxObjectHandler!.SelectedObjects.AddRange([]);
        }
    }

    public bool IsLockEditChecked
    {
        get => _isLockEditChecked;
        set
        {
            if (Equals(_isLockEditChecked, value))
            {
                return;
            }

            ChangeEditable(value);
            SetProperty(ref _isLockEditChecked, value);
            _lbxObjectHandler!.SelectedObjects.AddRange([]);
        }
    }

    public bool IsLockEditEnabled => _isLockEditEnabled;

    public bool IsLockMoveChecked
    {
        get => _isLockMoveChecked;
        set
        {
            if (Equals(_isLockMoveChecked, value))
            {
                return;
            }

            ChangeMoveable(value);
            SetProperty(ref _isLockMoveChecked, value);
        }
    }

    public bool IsAllowOutOfBoundsTransfer
    {
        get => _isAllowOutOfBoundsTransfer;
        set
        {
            if (Equals(_isAllowOutOfBoundsTransfer, value))
            {
                return;
            }

            ChangeAllowOutOfBoundsTransfer(value);
            SetProperty(ref _isAllowOutOfBoundsTransfer, value);
        }
    }

    public bool IsThousandSeparatorEnabled => _isThousandSeparatorEnabled;

    public PtObjectType CurrentObjectType => _currentObjectType;

    public bool IsThousandSeparatorChecked
    {
        get => _isThousandSeparatorChecked;
        set
        {
            if (Equals(_isThousandSeparatorChecked, value))
            {
                return;
            }

            if (value)
            {
                // Turning the option on writes whichever separator is currently selected; turning
                // it off removes the object's separator entry from the script.
                UpdateObjectSeparator(SelectedSeparatorCharacters.ModelValue);
            }
            else
            {
                RemoveObjectSeparator();
            }

            SetProperty(ref _isThousandSeparatorChecked, value);
        }
    }

    public LocalizedEnum<SeparatorCharactersId> SelectedSeparatorCharacters
    {
        get => _selectedSeparatorCharacters;
        set
        {
            if (Equals(_selectedSeparatorCharacters, value))
            {
                return;
            }

            // Writes the new separator into the transfer script for the selected object at once,
            // then stores it.
            UpdateObjectSeparator(value.ModelValue);
            SetProperty(ref _selectedSeparatorCharacters, value);
        }
    }

    /// <summary>
    /// Built once from every value of the enum; index 0 is the fallback used when the script holds
    /// no separator for the object.
    /// </summary>
    public ObservableCollection<LocalizedEnum<SeparatorCharactersId>> SeparatorCharactersList { get; }

    /// <summary>
    /// こちらでハンドルする前のオブジェクトを操作したい時に使用するイベント
    /// </summary>
    public event EventHandler? SelectedObjectActuallyChanged;

    public PtObjectExtendedProperty()
    {
        SeparatorCharactersList = new ObservableCollection<LocalizedEnum<SeparatorCharactersId>>(
            LocalizedEnum.CreateList<SeparatorCharactersId>());

        // The handler is still null here, so the setter's script update returns early and only the
        // field is set.
        SelectedSeparatorCharacters = SeparatorCharactersList[0];
    }

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedTextChanged.Subscribe(_ => UpdateProperties()).AddTo(_disposable);

        // The lambda captures the field, so removal uses the handler that was stored when this
        // ran.
        _disposable.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
        }));
    }

    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    /// <summary>
    /// Only the first selected object is edited. The undo point is registered before checking
    /// whether that object exists, so an empty selection still records one.
    /// </summary>
    private void EditPtObject(Action<IPtObj> process)
    {
        if (_lbxObjectHandler == null)
        {
            return;
        }

        _undoManager?.RegisterUndoPoint();
        var ptObj = _lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault();
        if (ptObj != null)
        {
            process(ptObj);
        }
    }

    /// <summary>
    /// Fields are written directly rather than through the setters, so refreshing from the model
    /// never writes back into the object or the script.
    /// </summary>
    private void UpdateProperties()
    {
        var ptObj = _lbxObjectHandler!.GetSelectedPtObjs().FirstOrDefault();
        if (ptObj == null)
        {
            return;
        }

        // Reference identity, not equality: a collection change that keeps the same first object
        // refreshes the fields but raises no event. An empty selection returns before this point,
        // so the remembered object survives a deselect and reselect of the same object.
        var actuallyChanged = !ReferenceEquals(ptObj, _previousSelectedObj);
        _previousSelectedObj = ptObj;

        // Edit lock is offered only for a text object that is not linked and has non-empty text.
        _isLockEditEnabled = ptObj is ITextObj && ptObj.LinkState != LinkStatus.Linked && !string.IsNullOrEmpty(ptObj.Text);
        var extraProperty = ptObj.GetExtraProperty();
        _objectName = extraProperty.ObjectName;
        _isLockEditChecked = extraProperty.LockEdit;
        _isLockMoveChecked = extraProperty.LockMove;
        _isAllowOutOfBoundsTransfer = extraProperty.AllowOutOfBoundsTransfer;
        // A null property name tells bindings that every property changed.
        RaisePropertyChanged(null);
        // These two are assigned after the first notification, so bindings pick them up through
        // the later notification inside the summary-info branch.
        _currentObjectType = ObjectSettingTabSwitcher.GetPtObjectType(ptObj);
        _isThousandSeparatorEnabled = ptObj is ITextObj;

        var summaryInfo = _lbxObjectHandler.Lbx.GetSummaryInformation();
        if (summaryInfo != null)
        {
            // The separator is looked up in the transfer script by the object's name; a match sets
            // the option checked with the mapped enum value, otherwise it resets to unchecked and
            // the first list entry.
            var separator = FeatherScriptUtil.FindObjectSeparator(summaryInfo.TransferScript, ptObj.ObjectName);
            if (separator != null)
            {
                var enumSeparator = FeatherScriptUtil.ConvertToSeparatorCharactersId(separator);
                _isThousandSeparatorChecked = true;
                _selectedSeparatorCharacters = LocalizedEnum.From(SeparatorCharactersList, enumSeparator);
            }
            else
            {
                _isThousandSeparatorChecked = false;
                _selectedSeparatorCharacters = SeparatorCharactersList[0];
            }

            RaisePropertyChanged(null);
        }

        // 保持したオブジェクトと比較して、実際にオブジェクトが切り替わった場合のみ通知する
        if (actuallyChanged)
        {
            SelectedObjectActuallyChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private void UpdateObjectSeparator(SeparatorCharactersId separator)
    {
        if (_lbxObjectHandler == null)
        {
            return;
        }

        // Read-modify-write of the summary information: the script is changed on the fetched copy
        // and then set back. No undo point is registered on this path.
        var summaryInfo = _lbxObjectHandler.Lbx.GetSummaryInformation()!;
        // Takes the object from SelectedObjects, whereas UpdateProperties uses GetSelectedPtObjs.
        var ptObj = _lbxObjectHandler.SelectedObjects.FirstOrDefault();

        if (ptObj == null)
        {
            return;
        }

        var updatedScript = FeatherScriptUtil.UpdateObjectSeparator(summaryInfo.TransferScript, ptObj.ObjectName, separator);
        summaryInfo.TransferScript = updatedScript;
        _lbxObjectHandler.Lbx.SetSummaryInformation(summaryInfo);
    }

    private void RemoveObjectSeparator()
    {
        if (_lbxObjectHandler == null)
        {
            return;
        }

        // Same get, edit and set sequence as UpdateObjectSeparator, but it removes the object's
        // entry instead of writing one.
        var summaryInfo = _lbxObjectHandler.Lbx.GetSummaryInformation()!;
        var ptObj = _lbxObjectHandler.SelectedObjects.FirstOrDefault();

        if (ptObj == null)
        {
            return;
        }

        var updatedScript = FeatherScriptUtil.RemoveObjectSeparator(summaryInfo.TransferScript, ptObj.ObjectName);
        summaryInfo.TransferScript = updatedScript;
        _lbxObjectHandler.Lbx.SetSummaryInformation(summaryInfo);
    }

    #region Event handler

    private void SelectedObjectChangedHandler(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateProperties();
    }

    #endregion

    private void ChangeObjectName(string? objectName)
    {
        EditPtObject(ptObj =>
        {
            var extraProperty = ptObj.GetExtraProperty();
            extraProperty.ObjectName = objectName;
            ptObj.SetExtraProperty(extraProperty);
        });

        _lbxObjectHandler!.SetModified(false);
    }

    public void ChangeEditable(bool isEnabled)
    {
        EditPtObject(ptObj =>
        {
            var extraProperty = ptObj.GetExtraProperty();
            extraProperty.LockEdit = isEnabled;
            ptObj.SetExtraProperty(extraProperty);
            // Locking edit while text is being edited moves the handler back to the
            // selected-objects state, leaving text editing.
            if (isEnabled && _lbxObjectHandler!.CurrentState == ILbxObjectHandler.State.EditingText)
            {
                _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.SelectedObjects;
            }
        });

        // Merge data is refreshed only when the lock is released.
        if (!isEnabled)
        {
            _lbxObjectHandler!.UpdateMergeObjectsData();
        }

        _lbxObjectHandler!.SetModified(false);
        // IsLockEditEnabled and the other read-only properties are re-announced along with the
        // changed lock.
        RaisePropertyChanged(null);
    }

    public void ChangeMoveable(bool isEnabled)
    {
        EditPtObject(ptObj =>
        {
            var extraProperty = ptObj.GetExtraProperty();
            extraProperty.LockMove = isEnabled;
            ptObj.SetExtraProperty(extraProperty);
        });

        _lbxObjectHandler!.SetModified(false);
    }

    public void ChangeAllowOutOfBoundsTransfer(bool isEnabled)
    {
        EditPtObject(ptObj =>
        {
            var extraProperty = ptObj.GetExtraProperty();
            extraProperty.AllowOutOfBoundsTransfer = isEnabled;
            ptObj.SetExtraProperty(extraProperty);
        });

        _lbxObjectHandler!.SetModified(false);
        RaisePropertyChanged(null);
    }

    public void Dispose()
    {
        // Detaches both collection handlers and ends the text-changed subscription; the stored
        // handler reference is kept.
        _disposable.Dispose();
    }
}
