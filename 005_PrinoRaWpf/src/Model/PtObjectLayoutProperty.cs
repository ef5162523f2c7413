/*
 * Exposes the position and size of the selected label objects in millimetres or inches for two-way
 * binding, and forwards layout commands (align, fit, rotate, z-order, resize) to the object
 * handler. SubscribeSelectedObjectChanged must be called first: until it sets _lbx and
 * _lbxObjectHandler, the edit helpers return without doing anything. Writes go from a setter into
 * a Change method, which converts the value to LBX units and edits each selected object under an
 * undo point. Reads go the other way: handler events call UpdateProperty, which recomputes the
 * backing fields from the selection and raises a change notification for every property. Dispose
 * detaches the event handlers and releases the reactive properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

public class PtObjectLayoutProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Starts true and is passed to every align and justify call; while it is true, CanLayoutAlign
    /// and CanLayoutAlignJustify accept one fewer selected object.
    /// </summary>
    public ReactiveProperty<bool> IsFitToPrintableAreaEnabled { get; private set; }
    // Set on every change of the selection; a subscriber first receives the latest value.
    public ReactivePropertySlim<bool> IsSelectionChanged { get; private set; }

    /// <summary>
    /// Display-unit X written by UpdateProperties, which can leave it null.
    /// </summary>
    private double? _positionX;
    public double? PositionX
    {
        get => _positionX;
        // Null is ignored, as is any value within IgnorableDiff of the stored one, so a number
        // that differs only by unit rounding does not edit the objects again; when the stored X is
        // null, any value applies. The objects are edited before the field is stored and the
        // change is raised.
        set
        {
            if (value == null)
            {
                return;
            }

            if (_positionX != null && Math.Abs(_positionX.Value - value.Value) < IgnorableDiff)
            {
                return;
            }

            ChangePositionX(value.Value);
            SetProperty(ref _positionX, value);
        }
    }

    private double? _positionY;
    public double? PositionY
    {
        get => _positionY;
        // Same guards and order as the PositionX setter, applied to Y.
        set
        {
            if (value == null)
            {
                return;
            }

            if (_positionY != null && Math.Abs(_positionY.Value - value.Value) < IgnorableDiff)
            {
                return;
            }

            ChangePositionY(value.Value);
            SetProperty(ref _positionY, value);
        }
    }

    /// <summary>
    /// The limits are written only by UpdateProperties, in the current display unit.
    /// </summary>
    private double _maxPositionX;
    public double MaxPositionX => _maxPositionX;

    private double _maxPositionY;
    public double MaxPositionY => _maxPositionY;

    private double _minPositionX;
    public double MinPositionX => _minPositionX;

    private double _minPositionY;
    public double MinPositionY => _minPositionY;

    public ReactiveProperty<bool> IsFixAspectRatioEnabled { get; private set; }

    private double? _sizeW;

    public double? SizeW
    {
        get => _sizeW;
        // Same guards and order as the PositionX setter, driving ChangeSizeW.
        set
        {
            if (value == null)
            {
                return;
            }

            if (_sizeW != null && Math.Abs(_sizeW.Value - value.Value) < IgnorableDiff)
            {
                return;
            }

            ChangeSizeW(value.Value);
            SetProperty(ref _sizeW, value);
        }
    }
    private double? _sizeH;

    public double? SizeH
    {
        get => _sizeH;
        // Same guards and order as the PositionX setter, driving ChangeSizeH.
        set
        {
            if (value == null)
            {
                return;
            }

            if (_sizeH != null && Math.Abs(_sizeH.Value - value.Value) < IgnorableDiff)
            {
                return;
            }

            ChangeSizeH(value.Value);
            SetProperty(ref _sizeH, value);
        }
    }

    private double _maxSizeW;
    public double MaxSizeW => _maxSizeW;

    private double _maxSizeH;
    public double MaxSizeH => _maxSizeH;

    private double _minSizeW;
    public double MinSizeW => _minSizeW;

    private double _minSizeH;
    public double MinSizeH => _minSizeH;

    /// <summary>
    /// False whenever the selection contains a barcode object; recomputed in UpdateProperties.
    /// </summary>
    private bool _isSizeEnabled;
    public bool IsSizeEnabled => _isSizeEnabled;

    private DisplayUnit _unit = DisplayUnit.Mm;
    public DisplayUnit Unit
    {
        get => _unit;
        // Returns before UpdateProperty when the unit is unchanged; otherwise every value and
        // limit is recomputed from the objects in the new unit rather than converted from the old
        // numbers.
        set
        {
            if (Equals(_unit, value))
            {
                return;
            }

            SetProperty(ref _unit, value);
            UpdateProperty();
        }
    }

    /// <summary>
    /// Converts a length in LBX units to the current display unit; the nullable overload below
    /// passes null through, so a missing value stays null.
    /// </summary>
    private double FromLbxUnit(double value)
    {
        return _unit == DisplayUnit.Mm ? UnitConverter.ToMmFromLbxUnit(value) : UnitConverter.ToInchFromLbxUnit(value);
    }

    private double? FromLbxUnit(double? value)
    {
        return value == null ? null : FromLbxUnit(value.Value);
    }

    private ILbx? _lbx;
    private ILbxObjectHandler? _lbxObjectHandler;
    private IUndoManager? _undoManager;

    /// <summary>
    /// One LBX unit expressed in the display unit, so the threshold changes with Unit.
    /// </summary>
    private double IgnorableDiff => FromLbxUnit(1.0);

    /// <summary>
    /// Holds the reactive properties and, after SubscribeSelectedObjectChanged, the event
    /// unsubscription; Dispose releases both.
    /// </summary>
    private readonly System.Reactive.Disposables.CompositeDisposable _disposable = new();

    public PtObjectLayoutProperty()
    {
        // Fit-to-printable-area starts on, while aspect-ratio locking starts off.
        IsFitToPrintableAreaEnabled = new ReactiveProperty<bool>(true).AddTo(_disposable);
        IsFixAspectRatioEnabled = new ReactiveProperty<bool>().AddTo(_disposable);
        // The mode lists only RaiseLatestValueOnSubscribe and leaves out DistinctUntilChanged, so
        // writing true again on each selection change still notifies subscribers.
        IsSelectionChanged = new ReactivePropertySlim<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_disposable);
    }

    /// <summary>
    /// Binds this instance to a handler and its document; every edit and Can method stays inert
    /// until this runs. All four events lead to UpdateProperty, and removing those handlers is
    /// queued in _disposable so that Dispose detaches them.
    /// </summary>
    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbx = handler.Lbx;
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.ObjectsMoving += SelectedObjectMovedHandler;
        _lbxObjectHandler.ObjectResizeStop += SelectedObjectResizeStopHandler;
        _lbxObjectHandler.LabelSizeMayChanged += LabelSizeMayChangedHandler;

        _disposable.Add(System.Reactive.Disposables.Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.ObjectsMoving -= SelectedObjectMovedHandler;
            _lbxObjectHandler.ObjectResizeStop -= SelectedObjectResizeStopHandler;
            _lbxObjectHandler.LabelSizeMayChanged -= LabelSizeMayChangedHandler;
        }));
    }

    /// <summary>
    /// Without it, the setters and commands skip undo registration and UpdateProperty refreshes
    /// nothing; LayoutResizeByDiff needs it as soon as an object is selected.
    /// </summary>
    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }


    /// <summary>
    /// Registers one undo point before any object changes, applies process to each object in a
    /// snapshot of the selection, and then requests a re-render. It does not re-read the bound
    /// properties; the setters that call it store their own value afterwards.
    /// </summary>
    private void EditPtObject(Action<IPtObj> process)
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return;
        }

        _undoManager?.RegisterUndoPoint();

        foreach (var ptObj in SelectedObjects)
        {
            process(ptObj);
        }

        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// Runs one operation on the selection as a whole and, unless updateProperty is false, re-reads
    /// the properties afterwards, since the operation may have moved or resized objects.
    /// </summary>
    private void EditPtObjects(Action process, bool updateProperty = true)
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return;
        }

        _undoManager?.RegisterUndoPoint();

        process();
        if (updateProperty)
        {
            UpdateProperty();
        }

        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    private void ChangePositionX(double x)
    {
        // Converts the display value to LBX units, then gives MoveTo, for each object, the
        // truncated target minus that object's current X, with zero for Y; for example, a target
        // of 120 with an object at X 40 passes (80, 0).
        double newX = Unit == DisplayUnit.Mm ? UnitConverter.ToLbxUnitFromMm(x) : UnitConverter.ToLbxUnitFromInch(x);
        EditPtObject(ptObj => ptObj.MoveTo((int)newX - ptObj.Position.X, 0));
        _lbxObjectHandler.SetModified(false);
        FocusView();
    }

    private void ChangePositionY(double y)
    {
        double newY = Unit == DisplayUnit.Mm ? UnitConverter.ToLbxUnitFromMm(y) : UnitConverter.ToLbxUnitFromInch(y);
        EditPtObject(ptObj => ptObj.MoveTo(0, (int)newY - ptObj.Position.Y));
        _lbxObjectHandler.SetModified(false);
        FocusView();
    }

    private void ChangeSizeW(double w)
    {
        double newW = Unit == DisplayUnit.Mm ? UnitConverter.ToLbxUnitFromMm(w) : UnitConverter.ToLbxUnitFromInch(w);
        // With the aspect ratio fixed, both sides scale by newW over the current width: 200×100
        // with newW 300 gives a ratio of 1.5 and 300×150. A zero width skips the ratio to avoid
        // dividing by zero, and then only the width is set, as in the unlocked case.
        EditPtObject(ptObj =>
        {
            // The helper is disposed at the end of the lambda, after MoveTo; the cast gives null
            // for objects that are not cable objects.
            using var _1 = new CableWrapObjectResizeHelper(ptObj as ICableObj);
            var pos = ptObj.Position;
            if (IsFixAspectRatioEnabled.Value && pos.Width > 0)
            {
                InflateRectangle(ref pos, newW / pos.Width);
            }
            else
            {
                pos.Width = (int)newW;
            }

            ptObj.MoveTo(pos);
        });
        _lbxObjectHandler.SetModified(false);
        FocusView();
    }

    private void ChangeSizeH(double h)
    {
        double newH = Unit == DisplayUnit.Mm ? UnitConverter.ToLbxUnitFromMm(h) : UnitConverter.ToLbxUnitFromInch(h);
        // Mirrors ChangeSizeW with height as the driving side: 200×100 with newH 150 scales by 1.5
        // to 300×150.
        EditPtObject(ptObj =>
        {
            using var _1 = new CableWrapObjectResizeHelper(ptObj as ICableObj);
            var pos = ptObj.Position;
            if (IsFixAspectRatioEnabled.Value && pos.Height > 0)
            {
                InflateRectangle(ref pos, newH / pos.Height);
            }
            else
            {
                pos.Height = (int)newH;
            }

            ptObj.MoveTo(pos);
        });
        _lbxObjectHandler.SetModified(false);
        FocusView();
    }

    /// <summary>
    /// Scales both sides by ratio and truncates toward zero, leaving X and Y as they are; 201×99 at
    /// 0.5 becomes 100×49.
    /// </summary>
    private void InflateRectangle(ref Rectangle rect, double ratio)
    {
        rect.Width = (int)(rect.Width * ratio);
        rect.Height = (int)(rect.Height * ratio);
    }

    /// <summary>
    /// Builds a fresh array on each access and is empty when no handler is set, so callers iterate
    /// a copy even if the selection changes.
    /// </summary>
    IPtObj[] SelectedObjects => _lbxObjectHandler?.SelectedObjects.ToArray() ?? [];

    /// <summary>
    /// Alignment needs at least one selected object with the printable-area option on and at least
    /// two with it off; one object with the option off returns false.
    /// </summary>
    public bool CanLayoutAlign()
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return false;
        }

        return _lbxObjectHandler.SelectedObjects.Count > (IsFitToPrintableAreaEnabled.Value ? 0 : 1);
    }

    /// <summary>
    /// Justifying needs two selected objects with the printable-area option on and three with it
    /// off.
    /// </summary>
    public bool CanLayoutAlignJustify()
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return false;
        }

        return _lbxObjectHandler.SelectedObjects.Count > (IsFitToPrintableAreaEnabled.Value ? 1 : 2);
    }

    /// <summary>
    /// Each align command registers an undo point, aligns the selection snapshot, re-reads the
    /// properties, requests a re-render and refocuses the view.
    /// </summary>
    public void AlignLeft()
    {
        EditPtObjects(() =>
        {
            _lbx!.LayoutAlign(LayoutAlign.Left, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
        });

        FocusView();
    }

    public void AlignHorizontalCenter()
    {
        EditPtObjects(() =>
        {
            _lbx!.LayoutAlign(LayoutAlign.HorizontalCenter, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
        });

        FocusView();
    }

    public void AlignRight()
    {
        EditPtObjects(() =>
        {
            _lbx!.LayoutAlign(LayoutAlign.Right, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
        });

        FocusView();
    }

    /// <summary>
    /// Passes false, whereas AlignVerticalJustify passes true; otherwise the two are identical.
    /// </summary>
    public void AlignHorizontalJustify()
    {
        EditPtObjects(() =>
            {
                _lbx!.LayoutAlignJustify(false, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
            });

        FocusView();
    }

    public void AlignTop()
    {
        EditPtObjects(() =>
        {
            _lbx!.LayoutAlign(LayoutAlign.Top, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
        });

        FocusView();
    }

    public void AlignVerticalCenter()
    {
        EditPtObjects(() =>
        {
            _lbx!.LayoutAlign(LayoutAlign.VerticalCenter, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
        });

        FocusView();
    }

    public void AlignBottom()
    {
        EditPtObjects(() =>
        {
            _lbx!.LayoutAlign(LayoutAlign.Bottom, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
        });

        FocusView();
    }

    public void AlignVerticalJustify()
    {
        EditPtObjects(() =>
            {
                _lbx!.LayoutAlignJustify(true, SelectedObjects, IsFitToPrintableAreaEnabled.Value);
            });

        FocusView();
    }

    /// <summary>
    /// The cable helper wraps every selected cable object for the whole resize, and the
    /// aspect-ratio flag is passed to LayoutResizeMaximize.
    /// </summary>
    public void FitToPrintableArea()
    {
        EditPtObjects(() =>
        {
            using var _1 = new CableWrapObjectsResizeHelper(SelectedObjects.OfType<ICableObj>());
            _lbx!.LayoutResizeMaximize(IsFixAspectRatioEnabled.Value, SelectedObjects);
        });

        _lbxObjectHandler.SetModified(false);
        FocusView();
    }

    /// <summary>
    /// RotateRight passes false to RotateSelectedObjects, and RotateLeft passes true.
    /// </summary>
    public void RotateRight()
    {
        EditPtObjects(() =>
            {
                _lbxObjectHandler!.RotateSelectedObjects(false);
            });

        FocusView();
    }

    public void RotateLeft()
    {
        EditPtObjects(() =>
            {
                _lbxObjectHandler!.RotateSelectedObjects(true);
            });

        FocusView();
    }

    /// <summary>
    /// Z-order moves are offered only when no cells are selected and text is not being edited; this
    /// reads the handler without a null check, so the Can methods test it first.
    /// </summary>
    private bool IsMoveZOrderEnabled => _lbxObjectHandler.SelectedCells.Count == 0 && !IsCurrentStateEditingText;

    private bool IsCurrentStateEditingText => _lbxObjectHandler.IsTextEditingState;

    /// <summary>
    /// Z-order commands pass false to EditPtObjects, so the bound properties are not re-read
    /// afterwards.
    /// </summary>
    public void MoveZOrderForeground()
    {
        EditPtObjects(() =>
        {
            _lbxObjectHandler.MoveSelectedObjectsZOrder(MoveZOrderType.AbsoluteForeground);
        }, false);

        FocusView();
    }

    public bool CanMoveZOrderForeground()
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return false;
        }

        return IsMoveZOrderEnabled && _lbxObjectHandler.CanMoveSelectedObjectsZOrder(MoveZOrderType.AbsoluteForeground);
    }

    public void MoveZOrderBackground()
    {
        EditPtObjects(() =>
        {
            _lbxObjectHandler.MoveSelectedObjectsZOrder(MoveZOrderType.AbsoluteBackground);
        }, false);

        FocusView();
    }

    public bool CanMoveZOrderBackground()
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return false;
        }

        return IsMoveZOrderEnabled && _lbxObjectHandler.CanMoveSelectedObjectsZOrder(MoveZOrderType.AbsoluteBackground);
    }

    public void MoveZOrderForward()
    {
        EditPtObjects(() =>
        {
            _lbxObjectHandler.MoveSelectedObjectsZOrder(MoveZOrderType.RelativeForeground);
        }, false);

        FocusView();
    }

    public bool CanMoveZOrderForward()
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return false;
        }

        return IsMoveZOrderEnabled && _lbxObjectHandler.CanMoveSelectedObjectsZOrder(MoveZOrderType.RelativeForeground);
    }

    public void MoveZOrderBackward()
    {
        EditPtObjects(() =>
        {
            _lbxObjectHandler.MoveSelectedObjectsZOrder(MoveZOrderType.RelativeBackground);
        }, false);

        FocusView();
    }

    public bool CanMoveZOrderBackward()
    {
        if (_lbx == null || _lbxObjectHandler == null)
        {
            return false;
        }

        return IsMoveZOrderEnabled && _lbxObjectHandler.CanMoveSelectedObjectsZOrder(MoveZOrderType.RelativeBackground);
    }

    /// <summary>
    /// Moves each originally selected object, one at a time, toward dstIndex, an index into the
    /// reversed list of all objects. For each object it selects everything, finds the object's
    /// index there, selects it alone and steps it with relative moves. The original selection is
    /// restored in finally, even if a step throws.
    /// </summary>
    public void MoveZOrder(int dstIndex)
    {
        EditPtObjects(() =>
        {
            var selectedObjects = _lbxObjectHandler!.SelectedObjects.ToArray();
            try
            {
                foreach (var obj in selectedObjects)
                {
                    _lbxObjectHandler.SelectedObjects.Clear();
                    _lbxObjectHandler.SelectAllObjects();

                    // An object that is no longer found among all objects is skipped.
                    var srcIndex = Array.FindIndex(_lbxObjectHandler.SelectedObjects.Reverse().ToArray(), o => o.Equals(obj));
                    if (srcIndex < 0)
                    {
                        continue;
                    }

                    _lbxObjectHandler.SelectedObjects.ClearAndAdd(obj);

                    // In the forward case it takes srcIndex - dstIndex steps, so moving from 5 to
                    // 2 makes three RelativeForeground moves; dstIndex then rises by one, so the
                    // next object targets the following index.
                    if (dstIndex <= srcIndex)
                    {
                        for (var i = 0; i < srcIndex - dstIndex; i++)
                        {
                            _lbxObjectHandler.MoveSelectedObjectsZOrder(MoveZOrderType.RelativeForeground);
                        }

                        dstIndex++;
                    }
                    else
                    {
                        // The loop starts at 1, so it makes one step fewer than the index
                        // difference: moving from 1 to 4 makes two RelativeBackground moves, and
                        // dstIndex stays unchanged.
                        for (var i = 1; i < dstIndex - srcIndex; i++)
                        {
                            _lbxObjectHandler.MoveSelectedObjectsZOrder(MoveZOrderType.RelativeBackground);
                        }
                    }
                }
            }
            finally
            {
                _lbxObjectHandler.SelectedObjects.ClearAndAddRange(selectedObjects);
            }
        }, false);

        FocusView();
    }

    public void Dispose()
    {
        _disposable.Dispose();
    }

    /// <summary>
    /// Grows or shrinks each selected object by diff, read as millimetres regardless of Unit, and
    /// scales from its longer side. The edits run under a potential undo point that is kept only if
    /// at least one object changed and is deleted otherwise; the properties are re-read in both
    /// cases.
    /// </summary>
    public void LayoutResizeByDiff(int diff)
    {
        if (!SelectedObjects.Any())
        {
            return;
        }

        _undoManager!.CreatePotentialUndoPoint();

        var resized = false;
        _undoManager.IgnoringRegisterUndoPointAction(() =>
        {
            var diffLbx = UnitConverter.ToLbxUnitFromMm(diff);
            var minSize = PtObjectPositionRestrictions.MinSizeWidth_lbx;
            var maxSize = PtObjectPositionRestrictions.MaxSizeWidth_lbx;

            EditPtObject(ptObj =>
            {
                using var _1 = new CableWrapObjectResizeHelper(ptObj as ICableObj);
                var pos = ptObj.Position;
                // The longer side decides; an object whose new size would fall outside the width
                // limits is skipped, and the others still proceed.
                var size = Math.Max(pos.Width, pos.Height);
                if (size + diffLbx < minSize || size + diffLbx > maxSize)
                {
                    return;
                }

                if (size == MinSizeW)
                {
                    pos.Width = (int)diffLbx;
                    pos.Height = (int)diffLbx;
                }
                else
                {
                    // Scales both sides by (size + diffLbx) / size: 200×100 with a diffLbx of 50
                    // gives 1.25 and 250×125.
                    InflateRectangle(ref pos, (size + diffLbx) / size);
                }

                ptObj.MoveTo(pos);

                // Set by any object that passes the limit check; it decides below whether the undo
                // point is kept.
                resized = true;
            });
        });

        if (resized)
        {
            _undoManager.ResolvePotentialUndoPoint();
            _lbxObjectHandler!.SetModified(false);
        }
        else
        {
            _undoManager.DeletePotentialUndoPoint();
        }

        UpdateProperty();
        FocusView();
    }

    public void MaximumSize(bool keepRatio)
    {
        IsFixAspectRatioEnabled.Value = keepRatio;
        FitToPrintableArea();
    }

    /// <summary>
    /// Writes the backing fields directly rather than through the setters, so refreshing from the
    /// selection never edits the objects. Each coordinate comes from GetDistinctValueOrNull and is
    /// converted to the display unit with null passed through; the limits are copied from
    /// PtObjectPositionRestrictions for the current unit.
    /// </summary>
    private void UpdateProperties(List<IPtObj> ptObjects)
    {
        _positionX = FromLbxUnit(ptObjects.Select(x => x.Position.X).GetDistinctValueOrNull());
        _positionY = FromLbxUnit(ptObjects.Select(x => x.Position.Y).GetDistinctValueOrNull());
        _sizeW = FromLbxUnit(ptObjects.Select(x => x.Position.Width).GetDistinctValueOrNull());
        _sizeH = FromLbxUnit(ptObjects.Select(x => x.Position.Height).GetDistinctValueOrNull());

        if (Unit == DisplayUnit.Mm)
        {
            _maxPositionX = PtObjectPositionRestrictions.MaxPositionX_mm;
            _maxPositionY = PtObjectPositionRestrictions.MaxPositionY_mm;
            _minPositionX = PtObjectPositionRestrictions.MinPositionX_mm;
            _minPositionY = PtObjectPositionRestrictions.MinPositionY_mm;
            _maxSizeW = PtObjectPositionRestrictions.MaxSizeWidth_mm;
            _maxSizeH = PtObjectPositionRestrictions.MaxSizeHeight_mm;
        }
        else
        {
            _maxPositionX = PtObjectPositionRestrictions.MaxPositionX_inch;
            _maxPositionY = PtObjectPositionRestrictions.MaxPositionY_inch;
            _minPositionX = PtObjectPositionRestrictions.MinPositionX_inch;
            _minPositionY = PtObjectPositionRestrictions.MinPositionY_inch;
            _maxSizeW = PtObjectPositionRestrictions.MaxSizeWidth_inch;
            _maxSizeH = PtObjectPositionRestrictions.MaxSizeHeight_inch;
        }

        // The minimum sizes are fixed at -3000 in either unit.
        _minSizeW = -3000;
        _minSizeH = -3000;

        _isSizeEnabled = !ptObjects.OfType<IBarcodeObj>().Any();

        // A null property name tells bindings that every property changed, which covers all the
        // fields written above.
        RaisePropertyChanged(null);
    }

    /// <summary>
    /// Runs the refresh inside IgnoringRegisterUndoPointAction; because of the ?., nothing is
    /// refreshed until an undo manager is set.
    /// </summary>
    private void UpdateProperty()
    {
        _undoManager?.IgnoringRegisterUndoPointAction(() =>
        {
            UpdateProperties(SelectedObjects.ToList());
        });
    }

    /// <summary>
    /// A selection change refreshes the values and also raises IsSelectionChanged; the move,
    /// resize-stop and label-size handlers below only refresh.
    /// </summary>
    private void SelectedObjectChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateProperty();
        IsSelectionChanged.Value = true;
    }

    private void SelectedObjectMovedHandler(object? sender, EventArgs e)
    {
        UpdateProperty();
    }

    private void SelectedObjectResizeStopHandler(object? sender, ObjectResizeEventArgs e)
    {
        UpdateProperty();
    }

    private void LabelSizeMayChangedHandler(object? sender, EventArgs e)
    {
        UpdateProperty();
    }

    /// <summary>
    /// Needs SubscribeSelectedObjectChanged to have run, because the handler is dereferenced
    /// without a check.
    /// </summary>
    public void FocusView()
    {
        _lbxObjectHandler!.FocusView();
    }
}
