/*
 * Mirrors the editable properties of the first selected cable object as bindable, change-notifying
 * values and writes user edits back to that object. Each public setter skips unchanged values and
 * routes the edit through EditCableProperty and EditCableObject, which register an undo point,
 * apply the change, restore the table cell selection, mark the document modified and request a
 * rerender. UpdateProperties then re-reads every value from the cable object and raises a change
 * notification for all properties. Lengths are kept in library units and converted to millimetres
 * or inches according to Unit. SubscribeSelectedObjectChanged must be called before edits have any
 * effect, and Dispose removes its event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Controls;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.Model;

public class PtCableObjectProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Unit-of-measure choices for the cable wrap; UpdateProperties maps a stored Dia back to LEN,
    /// so the UomType property never reads as Dia.
    /// </summary>
    public enum CableWrapUomType
    {
        Dia,
        LEN,
        CAT5_6,
        CAT6e,
        COAX,
        AWG
    }

    public enum CableWrapAwgType
    {
        AWG0000,
        AWG000,
        AWG00,
        AWG0,
        AWG1,
        AWG2,
        AWG3,
        AWG4,
        AWG6,
        AWG8,
        AWG10,
        AWG12,
        AWG14
    }

    public enum CableFlagLayoutType
    {
        Layout1,
        Layout2,
        Layout3,
        Layout4
    }

    public enum DiecutFlagLayoutType
    {
        Layout1,
        Layout2,
        Layout3,
        Layout4
    }

    public enum PunchDownSequenceType
    {
        NONE,
        Horizontal,
        Backbone
    }

    public enum PatchPanelSeparatorType
    {
        None,
        Tic,
        Dash,
        Line,
        Bold,
        Frame
    }

    /// <summary>
    /// The backing fields below are written only by UpdateProperties from the selected cable. The
    /// setters never assign them directly, so a new value appears only after the edit has been
    /// applied to the cable and read back.
    /// </summary>
    private bool _selfLamiIsFixedLength;

    private bool _wrapIsVertical;
    private CableWrapUomType _uomType = CableWrapUomType.LEN;
    private CableWrapAwgType _awgType;
    /// <summary>
    /// Diameters and lengths hold raw library units; the public properties convert them through
    /// GetValueForDisplay according to Unit.
    /// </summary>
    private double _wrapDiameter;
    private bool _wrapIsRepeat;
    private bool _wrapisFixedLength;

    private double _flagDiameter;
    private double _flagLength;
    private CableFlagLayoutType _cableFlagLayout;
    private DiecutFlagLayoutType _dieCutFlagLayout;

    private int _faceplateBlockCount;
    private bool _faceplateIsVertical;

    private int _punchDownStartValue;
    private int _punchDownBlock;
    private PunchDownSequenceType _punchDownSequence;

    private double _patchPanelBlockLength;
    private int _patchPanelBlockCount;
    private bool _patchPanelIsVertical;
    private PatchPanelSeparatorType _patchPanelSeparator;
    private bool _patchPanelIsReverse;

    /// <summary>
    /// These are fixed choice lists, and no setter in this class checks a value against them.
    /// </summary>
    public ObservableCollection<int> BlockCountList { get; } = new ObservableCollection<int>()
    { 1, 2, 3, 4, 5 };

    public List<int> MultipliersList { get; } = new List<int>()
    { 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90, 95 };

    /// <summary>
    /// Per-block multipliers, indexed from zero by block. The field is null until UpdateProperties
    /// has run once, and it may hold the very array a caller passed to
    /// SetPatchPanelBlockMultipliers.
    /// </summary>
    private int[] _patchPanelBlockMultipliers;

    public bool SelfLamiIsFixedLength
    {
        get => _selfLamiIsFixedLength;
        set
        {
            if (_selfLamiIsFixedLength.Equals(value)) return;

            ChangeSelfLamiIsFixedLength(value);
        }
    }

    /// <summary>
    /// Both type strings are computed on every read, so they follow Unit and media changes whenever
    /// a notification for all properties is raised, as Unit and UpdateProperties do.
    /// </summary>
    public string SelfLaminatingType => GetSpecialCableTypeString();

    public string CableWrapType => GetSpecialCableTypeString();

    public bool WrapIsVertical
    {
        get => _wrapIsVertical;
        set
        {
            // This setter is also ignored until SubscribeSelectedObjectChanged has supplied a
            // handler.
            if (_wrapIsVertical.Equals(value) || _lbxObjectHandler == null) return;

            ChangeWrapIsVertical(value);
        }
    }

    public CableWrapUomType UomType
    {
        get => _uomType;
        set
        {
            if (_uomType.Equals(value)) return;

            ChangeWrapUomType(value);
        }
    }

    public CableWrapAwgType AwgType
    {
        get => _awgType;
        set
        {
            if (_awgType.Equals(value)) return;

            ChangeWrapAwgType(value);
        }
    }

    public double WrapDiameter
    {
        // The getter converts stored library units to mm or inch. The setter compares in display
        // units, so a value equal to the current one after conversion is ignored. Otherwise it
        // passes ChangeWrapDiameter an integer library value.
        get => GetValueForDisplay(_wrapDiameter);
        set
        {
            if (GetValueForDisplay(_wrapDiameter).Equals(value)) return;

            ChangeWrapDiameter(GetValueForLbxLib(value));
        }
    }

    public bool WrapIsRepeat
    {
        get => _wrapIsRepeat;
        set
        {
            if (_wrapIsRepeat.Equals(value)) return;

            ChangeWrapIsRepeat(value);
        }
    }

    public bool WrapIsFixedLength
    {
        get => _wrapisFixedLength;
        set
        {
            if (_wrapisFixedLength.Equals(value)) return;

            ChangeWrapIsFixedLength(value);
        }
    }

    public double FlagDiameter
    {
        get => GetValueForDisplay(_flagDiameter);
        set
        {
            if (GetValueForDisplay(_flagDiameter).Equals(value)) return;

            ChangeFlagDiameter(GetValueForLbxLib(value));
        }
    }

    public double FlagLength
    {
        get => GetValueForDisplay(_flagLength);
        set
        {
            if (GetValueForDisplay(_flagLength).Equals(value)) return;

            ChangeFlagLength(GetValueForLbxLib(value));
        }
    }

    public CableFlagLayoutType CableFlagLayout
    {
        get => _cableFlagLayout;
        set
        {
            if (_cableFlagLayout.Equals(value)) return;

            ChangeFlagLayoutType(value);
        }
    }

    public DiecutFlagLayoutType DiecutFlagLayout
    {
        get => _dieCutFlagLayout;
        set
        {
            if (_dieCutFlagLayout.Equals(value)) return;

            ChangeDiecutFlagLayoutType(value);
        }
    }

    public int FaceplateBlockCount
    {
        get => _faceplateBlockCount;
        set
        {
            if (_faceplateBlockCount.Equals(value)) return;

            ChangeFaceplateBlockCount(value);
        }
    }

    public bool FaceplateIsVertical
    {
        get => _faceplateIsVertical;
        set
        {
            if (_faceplateIsVertical.Equals(value)) return;

            ChangeFaceplateIsVertical(value);
        }
    }

    public int PunchDownStartValue
    {
        get => _punchDownStartValue;
        set
        {
            if (_punchDownStartValue.Equals(value)) return;

            ChangePunchDownStartValue(value);
        }
    }

    public int PunchDownBlock
    {
        get => _punchDownBlock;
        set
        {
            if (_punchDownBlock.Equals(value)) return;

            ChangePunchDownBlockType(value);
        }
    }

    public PunchDownSequenceType PunchDownSequence
    {
        get => _punchDownSequence;
        set
        {
            if (_punchDownSequence.Equals(value)) return;

            ChangePunchDownSequenceType(value);
        }
    }

    public double PatchPanelBlockLength
    {
        get => GetValueForDisplay(_patchPanelBlockLength);
        set
        {
            if (GetValueForDisplay(_patchPanelBlockLength).Equals(value)) return;

            ChangePantchPanelBlockLength(GetValueForLbxLib(value));
        }
    }

    public int PatchPanelBlockCount
    {
        get => _patchPanelBlockCount;
        set
        {
            if (_patchPanelBlockCount.Equals(value)) return;

            // The count change runs a full edit and refresh first, so the multiplier cache then
            // holds whatever array the cable reports.
            ChangePantchPanelBlockCount(value);

            var prop = SelectedCableObject.GetProperties();

            // Example: with five cached multipliers and a new count of 3, the array covers every
            // block and is written straight back to the cable, with no undo point and no rerender
            // request. With three cached multipliers and a new count of 5, the cache is replaced
            // by the cable's array.
            if (_patchPanelBlockMultipliers.Length >= value)
            {
                prop.PatchPanelData.Multipliers = _patchPanelBlockMultipliers;
                SelectedCableObject.SetProperties(prop);
                _lbxObjectHandler.SetModified(false);
            }
            else
            {
                _patchPanelBlockMultipliers = prop.PatchPanelData.Multipliers;
            }
        }
    }

    public bool PatchPanelIsVertical
    {
        get => _patchPanelIsVertical;
        set
        {
            if (_patchPanelIsVertical.Equals(value)) return;

            ChangePatchPanelIsVertical(value);
        }
    }

    public PatchPanelSeparatorType PatchPanelSeparator
    {
        get => _patchPanelSeparator;
        set
        {
            if (_patchPanelSeparator.Equals(value)) return;

            ChangePatchPanelSeparatorType(value);
        }
    }

    public bool PatchPanelIsReverse
    {
        get => _patchPanelIsReverse;
        set
        {
            if (_patchPanelIsReverse.Equals(value)) return;

            ChangePatchPanelIsReverse(value);
        }
    }

    public int GetPatchPanelBlockMultiplier(int block)
    {
        // Indexes the cache directly, so block is zero-based and an index at or past the array
        // length throws IndexOutOfRangeException.
        return _patchPanelBlockMultipliers[block];
    }

    public void SetPatchPanelBlockMultipliers(int[] blockMultipliers)
    {
        // Equal contents are skipped, so no undo point is registered. Otherwise the caller's array
        // reference is stored, not copied, and pushed into the cable.
        if (_patchPanelBlockMultipliers.SequenceEqual(blockMultipliers)) return;

        _patchPanelBlockMultipliers = blockMultipliers;
        ChangePatchPanelBlockMultipliers(_patchPanelBlockMultipliers);
    }

    private DisplayUnit _unit;

    public DisplayUnit Unit
    {
        get => _unit;
        set
        {
            if (_unit == value) return;

            SetProperty(ref _unit, value);
            // A null property name tells bindings that every property changed, so all length
            // getters and both type strings are re-read in the new unit; the stored library values
            // stay untouched.
            RaisePropertyChanged(null);
        }
    }

    private double GetValueForDisplay(double value)
    {
        return _unit == DisplayUnit.Mm
            ? UnitConverter.ToMmFromLbxUnit(value)
            : UnitConverter.ToInchFromLbxUnit(value);
    }

    /// <summary>
    /// The result is an int, so the display value is reduced to whole library units before it
    /// reaches the cable.
    /// </summary>
    private int GetValueForLbxLib(double value)
    {
        return _unit == DisplayUnit.Mm
            ? UnitConverter.MmValueForLbxLibFromDisplayValue(value)
            : UnitConverter.InchValueForLbxLibFromDisplayValue(value);
    }

    private void ChangeSelfLamiIsFixedLength(bool isFixedLength)
    {
        EditCableProperty(p => p.SelfLamiData.AutoSize = isFixedLength);
    }

    private static int CalcLayoutAngle(int oldAngle, bool isVertical)
    {
        // Integer division keeps only the half-turn part of the old angle and adds 0 for vertical
        // or 90 otherwise. Example: old angle 270 gives 180 for vertical and 270 for horizontal;
        // old angle 90 gives 0 or 90. UpdateProperties reads the result back as vertical when
        // angle % 180 is 0.
        return (isVertical ? 0 : 90) + oldAngle / 180 * 180;
    }

    private void ChangeWrapIsVertical(bool isVertical)
    {
        EditCableObject(cable =>
        {
            // The location is captured before the rotation and compared after it. The difference
            // is passed to MoveTo so that the change of angle does not leave the object displaced.
            var pos = cable.Position.Location;
            var posProperty = cable.GetPosProperty();
            posProperty.Angle = CalcLayoutAngle(posProperty.Angle, isVertical);
            cable.SetPosProperty(posProperty);
            var newPos = cable.Position.Location;
            cable.MoveTo(pos.X - newPos.X, pos.Y - newPos.Y);
        });
    }

    private void ChangeWrapIsFixedLength(bool isFixedLength)
    {
        // The cable stores the opposite sense: fixed length means AutoSize false, and
        // UpdateProperties inverts it back.
        EditCableProperty(p => p.WrapData.AutoSize = !isFixedLength);
    }

    private void ChangeWrapDiameter(int diameter)
    {
        EditCableProperty(p => p.WrapData.Diameter = diameter);
    }

    private void ChangeWrapIsRepeat(bool isRepeat)
    {
        EditCableProperty(p => p.WrapData.Repeat = isRepeat);
    }

    private void ChangeWrapUomType(CableWrapUomType type)
    {
        EditCableProperty(p => p.WrapData.UnitOfMeasure = type.ToPtCableWrapUomType());
    }

    private void ChangeWrapAwgType(CableWrapAwgType type)
    {
        EditCableProperty(p => p.WrapData.Awg = type.ToPtCableWrapAwgType());
    }

    private void ChangeFlagDiameter(int diameter)
    {
        EditCableProperty(p => p.FlagData.Diameter = diameter);
    }

    private void ChangeFlagLength(int flagLength)
    {
        EditCableProperty(p => p.FlagData.FlagLength = flagLength);
    }

    private void ChangeFlagLayoutType(CableFlagLayoutType type)
    {
        EditCableProperty(p => p.FlagData.Layout = type.ToPtCableFlagLayout());
    }

    private void ChangeDiecutFlagLayoutType(DiecutFlagLayoutType type)
    {
        EditCableProperty(p => p.DiecutFlagLabelData.Layout = type.ToPtDieCutFlagLayout());
    }


    private void ChangePunchDownSequenceType(PunchDownSequenceType type)
    {
        EditCableProperty(p => p.PunchDownData.Sequence = type.ToPtPunchDownSequence());
    }

    private void ChangePunchDownStartValue(int value)
    {
        EditCableProperty(p => p.PunchDownData.StartValue = value);
    }

    private void ChangePunchDownBlockType(int type)
    {
        EditCableProperty(p =>
        {
            // Block type 0 also forces the sequence to NONE in the same edit, so the refresh
            // afterwards reports NONE whatever the previous sequence was.
            if (type == 0)
            {
                p.PunchDownData.Sequence = SequenceType.NONE;
            }

            p.PunchDownData.BlockType = type;
        });
    }

    private void ChangeFaceplateBlockCount(int blockCount)
    {
        EditCableProperty(p => p.FacePlateData.BlockCount = blockCount);
    }

    private void ChangeFaceplateIsVertical(bool isVertical)
    {
        EditCableProperty(p => p.FacePlateData.IsVertical = isVertical);
    }

    private void ChangePantchPanelBlockLength(int blockLength)
    {
        EditCableProperty(p => p.PatchPanelData.BlockLength = blockLength);
    }

    private void ChangePantchPanelBlockCount(int blockCount)
    {
        EditCableProperty(p => p.PatchPanelData.BlockCount = blockCount);
    }

    private void ChangePatchPanelIsVertical(bool isVertical)
    {
        EditCableProperty(p => p.PatchPanelData.IsVertical = isVertical);
    }

    private void ChangePatchPanelSeparatorType(PatchPanelSeparatorType type)
    {
        EditCableProperty(p => p.PatchPanelData.Separator = type.ToPtPatchPanelSeparator());
    }

    private void ChangePatchPanelIsReverse(bool isReverse)
    {
        EditCableProperty(p => p.PatchPanelData.Reverse = isReverse);
    }

    private void ChangePatchPanelBlockMultipliers(int[] multipliers)
    {
        EditCableProperty(p => p.PatchPanelData.Multipliers = multipliers);
    }

    private void EditCableObject(Action<ICableObj> process)
    {
        // With no cable selected, nothing happens at all: no undo point is registered, nothing is
        // marked modified and no rerender is requested.
        if (SelectedCableObject == null) return;

        // The undo manager is optional; without SetUndoManager, edits still apply but leave no
        // undo point.
        _undoManager?.RegisterUndoPoint();

        // When table cells are being selected, the state is switched to object selection before
        // the edit runs, so the change applies to the object as a whole.
        if (_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.SelectingTableCells &&
            _lbxObjectHandler.SelectedCells.Count > 0)
        {
            _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.SelectedObjects;
        }

        process(SelectedCableObject);

        // Cell selection is restored only after the process has run, because the edit may have
        // changed the table's size and invalidated the saved cell addresses.
        UpdateSelectedCells();
        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.IsRerenderRequired.Value = true;

        // Re-reading from the cable makes the backing fields reflect what the object actually
        // accepted, not the value that was requested.
        UpdateProperties(SelectedCableObject);
    }

    private void EditCableProperty(Action<CableProperty> process)
    {
        EditCableObject(cable =>
        {
            // The property bag is fetched, changed and passed back through SetProperties, so each
            // edit reaches the cable as one set call inside the shared undo and rerender handling.
            var prop = cable.GetProperties();
            process(prop);
            cable.SetProperties(prop);
        });
    }

    #region Subscribe object/cell changes

    private ILbxObjectHandler _lbxObjectHandler;

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        // The handler is stored before subscribing, because SelectedCableObject and every edit
        // path dereference this field.
        _lbxObjectHandler = handler;

        _lbxObjectHandler.SelectedObjects.CollectionChanged += ObjectChangedHandler;
        _lbxObjectHandler.LabelSizeMayChanged += ObjectChangedHandler;
        _lbxObjectHandler.SelectedCells.CollectionChanged += CellsChangedHandler;

        // The registered disposable removes all three subscriptions when Dispose runs, so the
        // handler stops calling into this instance.
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= ObjectChangedHandler;
            _lbxObjectHandler.LabelSizeMayChanged -= ObjectChangedHandler;
            _lbxObjectHandler.SelectedCells.CollectionChanged -= CellsChangedHandler;
        }));
    }

    /// <summary>
    /// Yields null when there is no handler, no selection, or when the first selected object is not
    /// a cable; any other selected objects are ignored.
    /// </summary>
    private ICableObj SelectedCableObject => _lbxObjectHandler?
        .SelectedObjects.FirstOrDefault() as ICableObj;

    /// <summary>
    /// Serves both selection changes and LabelSizeMayChanged, refreshing all values from the
    /// current cable.
    /// </summary>
    private void ObjectChangedHandler(object sender, EventArgs e)
    {
        UpdateProperties(SelectedCableObject);
    }

    private IList<Point> _selectedCells = new List<Point>();

    private void CellsChangedHandler(object sender, EventArgs e)
    {
        // Snapshots the cell addresses on every selection change, so UpdateSelectedCells can
        // rebuild the selection after an edit replaces the cells.
        _selectedCells = _lbxObjectHandler.SelectedCells
            .Select(cell => cell.Address).ToList();
    }

    #endregion

    public void UpdateSelectedCells()
    {
        // Nothing is restored unless cells were selected and a cable is selected; the cable is
        // then treated as a table.
        if (_selectedCells.Count > 0 && SelectedCableObject != null)
        {
            var table = SelectedCableObject.AsTableObj();

            // Addresses are checked against the table size inclusively, so an X equal to the width
            // still counts as inside.
            if (_selectedCells.All(cell => cell.X <= table!.Size.Width && cell.Y <= table.Size.Height))
            {
                _lbxObjectHandler.SelectedCells.ClearAndAddRange(_selectedCells
                    .Select(cell => table!.GetCell(cell)));
            }
            else
            {
                // Example: for a table of size 3 by 2 with saved cells (1,1) and (4,1), not every
                // cell fits, but the first one does, so only (1,1) is reselected.
                if (_selectedCells[0].X <= table!.Size.Width && _selectedCells[0].Y <= table.Size.Height)
                {
                    _lbxObjectHandler.SelectedCells.ClearAndAdd(table!.GetCell(_selectedCells[0]));
                }
                else
                {
                    // If even the first saved cell falls outside, the cell at the point built from
                    // the table size, here (3,2), becomes the only selection.
                    _lbxObjectHandler.SelectedCells.ClearAndAdd(
                        table!.GetCell(new Point(table!.Size)));
                }
            }
        }
    }

    private void UpdateProperties(ICableObj cableObj)
    {
        // Without a cable selection, the previous values are kept and no notification is raised.
        if (cableObj == null)
        {
            return;
        }

        var prop = cableObj.GetProperties();
        var slProp = prop.SelfLamiData;
        var wrapProp = prop.WrapData;
        var flagProp = prop.FlagData;
        var diecutProp = prop.DiecutFlagLabelData;
        var faceplateProp = prop.FacePlateData;
        var patchPanelProp = prop.PatchPanelData;
        var punchDownProp = prop.PunchDownData;

        // Self-laminating AutoSize is copied without inversion, unlike the wrap value below.
        _selfLamiIsFixedLength = slProp.AutoSize;

        _wrapIsRepeat = wrapProp.Repeat;
        _wrapisFixedLength = !wrapProp.AutoSize;
        _uomType = wrapProp.UnitOfMeasure.ToCableWrapUomType();
        if (_uomType == CableWrapUomType.Dia)
            _uomType = CableWrapUomType.LEN;
        _wrapDiameter = wrapProp.Diameter;
        _awgType = wrapProp.Awg.ToCableWrapAwgType();
        // Angles of 0 or 180 read as vertical, and 90 or 270 as horizontal, which matches what
        // CalcLayoutAngle writes.
        _wrapIsVertical = cableObj.GetPosProperty().Angle % 180 == 0;

        _flagDiameter = flagProp.Diameter;
        _flagLength = flagProp.FlagLength;
        _cableFlagLayout = flagProp.Layout.ToCableFlagLayout();
        _dieCutFlagLayout = diecutProp.Layout.ToDieCutFlagLayout();

        _faceplateIsVertical = faceplateProp.IsVertical;
        _faceplateBlockCount = faceplateProp.BlockCount;

        _punchDownBlock = punchDownProp.BlockType;
        _punchDownSequence = punchDownProp.Sequence.ToPunchDownSequence();
        _punchDownStartValue = punchDownProp.StartValue;

        _patchPanelBlockLength = patchPanelProp.BlockLength;
        _patchPanelBlockCount = patchPanelProp.BlockCount;
        _patchPanelIsVertical = patchPanelProp.IsVertical;
        _patchPanelSeparator = patchPanelProp.Separator.ToPatchPanelSeparator();
        _patchPanelIsReverse = patchPanelProp.Reverse;
        // The cache takes the cable's array reference here, replacing any array set earlier
        // through SetPatchPanelBlockMultipliers.
        _patchPanelBlockMultipliers = patchPanelProp.Multipliers;
        // A single notification for all properties refreshes every binding, including the computed
        // type strings.
        RaisePropertyChanged(null);
    }

    private IUndoManager _undoManager;

    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    public void Dispose()
    {
        // Disposing runs every registered unsubscribe action; the handler and undo manager fields
        // are left as they are.
        _disposables.Dispose();
    }

    private string GetSpecialCableTypeString()
    {
        // This requires a subscribed handler. The media id is cast to the tape type, and the
        // description is picked by tape width and unit; any other media, including an unknown id,
        // gets the custom text.
        var mediaType = (MediaTypeForPT)(_lbxObjectHandler.Lbx.MediaId);
        var isMm = _unit == DisplayUnit.Mm;

        return mediaType switch
        {
            MediaTypeForPT.PT_18mm
                => isMm ? Resource.ELblObjPnlCableSelfLaminatingDescMm18 : Resource.ELblObjPnlCableSelfLaminatingDescInch18,

            MediaTypeForPT.PT_24mm or MediaTypeForPT.PT_SL_24mm
                => isMm ? Resource.ELblObjPnlCableSelfLaminatingDescMm24 : Resource.ELblObjPnlCableSelfLaminatingDescInch24,

            MediaTypeForPT.PT_36mm or MediaTypeForPT.PT_SL_36mm
                => isMm ? Resource.ELblObjPnlCableSelfLaminatingDescMm36 : Resource.ELblObjPnlCableSelfLaminatingDescInch36,

            _ => Resource.ELblObjPnlCableSelfLaminatingCustom,
        };
    }
}
