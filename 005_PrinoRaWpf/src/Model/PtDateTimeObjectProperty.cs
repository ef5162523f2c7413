/*
 * Exposes the date/time settings of the currently selected label objects as bindable properties
 * for the editor UI and writes each change back to every selected date/time object. Each public
 * setter follows the same pattern: it skips equal values, pushes the new value into the objects
 * through SetDateTimePropertyToSelectedDateTime, then notifies the object handler so the view
 * re-renders. Selection changes flow the other way: SelectedObjectChangedHandler reloads the
 * backing fields from a single selected object without going through the setters, so nothing is
 * written back. The shared _updatingProperties flag stops UI echoes while the format list and
 * fields are being rebuilt. SubscribeSelectedObjectChanged and SetUndoManager must run before the
 * setters or selection events are used, because several paths dereference the handler and the undo
 * manager directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LbxViewBase.Wpf.Models;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model
{
    
    /// <summary>
    /// Owns event handlers and Rx subscriptions on the object handler until Dispose releases them
    /// through _disposables.
    /// </summary>
    public class PtDateTimeObjectProperty : BindableBase, IDisposable
    {
        /// <summary>
        /// Starts enabled so the half-width checkbox is usable until the first refresh decides
        /// otherwise.
        /// </summary>
        private bool _isHalfWidthDigitsEnabled = true;
        private DateTimeType _dateOrTime;
        private int _formatIndex;
        private DateTime _dateTime = DateTime.Today;
        private bool _isPrintCurrentDateTime;
        private bool _isHalfWidthDigits;
        private bool _displayedHalfWidthDigits;
        /// <summary>
        /// Holds only the magnitude of the period; the sign written to the objects comes from
        /// _additionSubtraction.
        /// </summary>
        private uint _additionPeriod;
        private DateTimeUnitType _additionUnit;
        private DateTimeAdditionSubtraction _additionSubtraction;
        private string _additionMergeFieldName;
        private DateTimeAdditionPeriodSource _additionPeriodSource;

        private ILbxObjectHandler _lbxObjectHandler;
        private IUndoManager _undoManager;
        /// <summary>
        /// Set while lists or fields are rebuilt so that the FormatIndex, AdditionUnit and
        /// AdditionPeriodSource setters ignore values pushed back by bindings during the rebuild.
        /// </summary>
        private bool _updatingProperties;
        /// <summary>
        /// Caches the last font name and its multi-byte result, compared by reference, so the
        /// multi-byte check is redone only when a different string instance arrives.
        /// </summary>
        private string _cachedFontName;
        private bool _cachedIsMultiByteFont;

        public DateTimeType DateOrTime
        {
            get => _dateOrTime;
            set
            {
                if (Equals(_dateOrTime, value)) return;

                // The unit is chosen before the type is applied because ChangeDateTimeType reads
                // AdditionUnit inside its lambda: switching to Time writes Minute to the objects
                // and switching to Date writes Day.
                _additionUnit = (value == DateTimeType.Time) ? DateTimeUnitType.Minute : DateTimeUnitType.Day;

                // The backing field must change first, since UpdateFormatList picks its source
                // list through RawFormatList, which reads DateOrTime.
                SetProperty(ref _dateOrTime, value);
                ChangeDateTimeType(value);
                UpdateFormatList(value);

                // 単数選択時のみ、フォーマット初期化によるUndo登録
                if (_lbxObjectHandler?.SelectedObjects is { Count: 1 })
                {
                    // UpdateFormatList has just set _formatIndex to -1, so assigning 0 always
                    // passes the equality check and writes format 0 to the object.
                    _undoManager.IgnoringRegisterUndoPointAction(() => FormatIndex = 0);
                }
            }
        }
        public ObservableCollectionExtended<string> AdditionMergeFieldList { get; set; } = [];
        public ObservableCollection<string> FormatList { get; } = [];
        public List<(string Name, int Value)> DateFormatList { get; }
            = OptionOperator.DateTypes.Select(x => (x.Key, x.Value)).ToList();
        public List<(string Name, int Value)> TimeFormatList { get; }
            = OptionOperator.TimeTypes.Select(x => (x.Key, x.Value)).ToList();

        /// <summary>
        /// Holds the position in FormatList, not the stored format id; GetInternalFormatIndex
        /// translates between the two.
        /// </summary>
        public int FormatIndex
        {
            get => _formatIndex;
            set
            {
                // Checking the flag first stops the -1 a bound list control may push while
                // FormatList is cleared from being written into the objects.
                if (_updatingProperties || Equals(_formatIndex, value)) return;
                ChangeFormat(value);
                SetProperty(ref _formatIndex, value);
            }
        }

        public bool IsPrintCurrentDateTime
        {
            get => _isPrintCurrentDateTime;
            set
            {
                if (Equals(_isPrintCurrentDateTime, value)) return;

                ChangeIsPrintCurrentDateTime(value);
                SetProperty(ref _isPrintCurrentDateTime, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the selected date/time object is encoded with half-width digits in the LBX file.
        /// </summary>
        public bool IsHalfWidthDigits
        {
            get => _isHalfWidthDigits;
            set
            {
                if (Equals(_isHalfWidthDigits, value)) return;

                ChangeHalfWidthDigits(value);
                SetProperty(ref _isHalfWidthDigits, value);
            }
        }

        /// <summary>
        /// Gets or sets the checkbox state shown in the UI.
        /// </summary>
        /// <remarks>
        /// The checkbox is linked to the half-width digits option only while it is enabled.
        /// Otherwise a fixed display value is shown while keeping the selected object's stored value.
        /// </remarks>
        public bool DisplayedHalfWidthDigits
        {
            get => _displayedHalfWidthDigits;
            set
            {
                if (Equals(_displayedHalfWidthDigits, value)
                    || !IsHalfWidthDigitsEnabled)
                {
                    return;
                }

                SetProperty(ref _displayedHalfWidthDigits, value);
                IsHalfWidthDigits = value;
            }
        }

        /// <summary>
        /// Gets whether the half-width digit option is enabled for the selected date/time object.
        /// </summary>
        public bool IsHalfWidthDigitsEnabled
        {
            get => _isHalfWidthDigitsEnabled;
            private set => SetProperty(ref _isHalfWidthDigitsEnabled, value);
        }
        
        /// <summary>
        /// Raised after a format change has switched the selected object's font.
        /// </summary>
        public event Action FontAutoChangeRequested;

        /// <summary>
        /// Each change writes year, month, day, hour and minute to every selected object; seconds
        /// are not stored.
        /// </summary>
        public DateTime DateTime
        {
            get => _dateTime;
            set
            {
                if (Equals(_dateTime, value)) return;

                ChangeDateTime(value);
                SetProperty(ref _dateTime, value);
            }
        }
        /// <summary>
        /// Builds a new value and assigns it through DateTime so the change reaches the selected
        /// objects.
        /// </summary>
        public int Hour
        {
            get => DateTime.Hour;
            set
            {
                if (Equals(DateTime.Hour, value)) return;

                var newDateTime = new DateTime(DateTime.Year, DateTime.Month, DateTime.Day, value, DateTime.Minute, DateTime.Millisecond);
                DateTime = newDateTime;
            }
        }
        public int Minute
        {
            get => DateTime.Minute;
            set
            {
                if (Equals(DateTime.Minute, value)) return;

                var newDateTime = new DateTime(DateTime.Year, DateTime.Month, DateTime.Day, DateTime.Hour, value, DateTime.Millisecond);
                DateTime = newDateTime;
            }
        }

        /// <summary>
        /// A value of 3 with Subtraction selected is written to the objects as -3 by
        /// ChangeAdditionPeriod.
        /// </summary>
        public uint AdditionPeriod
        {
            get => _additionPeriod;
            set
            {
                if (Equals(_additionPeriod, value)) return;

                ChangeAdditionPeriod(value);
                SetProperty(ref _additionPeriod, value);
            }
        }

        public DateTimeUnitType AdditionUnit
        {
            get => _additionUnit;
            set
            {
                if (_updatingProperties || Equals(_additionUnit, value)) return;

                ChangeAdditionUnitType(value);
                SetProperty(ref _additionUnit, value);
            }
        }

        public DateTimeAdditionSubtraction AdditionSubtraction
        {
            get => _additionSubtraction;
            set
            {
                if (Equals(_additionSubtraction, value)) return;

                ChangeIsAddition(value);
                SetProperty(ref _additionSubtraction, value);
            }
        }

        public string AdditionMergeFieldName
        {
            get => _additionMergeFieldName;
            set
            {
                if (Equals(_additionMergeFieldName, value)) return;

                ChangeAdditionMergeFieldName(value);
                SetProperty(ref _additionMergeFieldName, value);
            }
        }

        public DateTimeAdditionPeriodSource AdditionPeriodSource
        {
            get => _additionPeriodSource;
            set
            {
                if (_updatingProperties || Equals(_additionPeriodSource, value)) return;

                ChangeAdditionPeriodSource(value);
                SetProperty(ref _additionPeriodSource, value);
            }
        }

        /// <summary>
        /// Date mode uses the date list; any other mode uses the time list.
        /// </summary>
        private List<(string Name, int Value)> RawFormatList => DateOrTime == DateTimeType.Date ? DateFormatList : TimeFormatList;

        /// <summary>
        /// Does nothing, and registers no undo point, when there is no handler or no date/time
        /// object is selected; otherwise it registers one undo point for the whole batch and does a
        /// read-modify-write on each object, so fields the action does not touch keep their values.
        /// </summary>
        private void SetDateTimePropertyToSelectedDateTime(Action<LibLbx.DateTimeProperty> setAction)
        {
            if (_lbxObjectHandler == null) return;

            var dateTimeList = ExtractPtDateTimeObject(_lbxObjectHandler.GetSelectedPtObjs());
            if (dateTimeList.Count == 0) return;

            _undoManager?.RegisterUndoPoint();
            dateTimeList.ForEach(datetime => {
                var property = datetime.GetDateTimeProperty();
                setAction(property);
                datetime.SetDateTimeProperty(property);
            });
            _lbxObjectHandler.SelectedObjects.AddRange([]);
        }

        /// <summary>
        /// The fallback tuple carries -1 as its value, which ChangeFormat takes as "no entry" and
        /// ignores.
        /// </summary>
        private int GetInternalFormatIndex(int selectedIndex) =>
            ListUtil.Get(RawFormatList, selectedIndex, (null, -1)).Value;

        /// <summary>
        /// Returns -1 when the stored format id is absent from the current list, because FindIndex
        /// reports a miss that way.
        /// </summary>
        private int GetSelectedFormatIndex(int internalIndex) =>
            RawFormatList.FindIndex(x => x.Value == internalIndex);

        /// <summary>
        /// Writes the mode and the current addition unit together so the object never holds a time
        /// mode with a date unit or the reverse.
        /// </summary>
        private void ChangeDateTimeType(DateTimeType type)
        {
            SetDateTimePropertyToSelectedDateTime(x =>
            {
                x.Mode = type.ToPtDateTimeMode();
                x.AdditionUnit = AdditionUnit.ToPtDateTimeUnit();
            });
            NotifyDateTimeObjectChanged();
        }

        /// <summary>
        /// Only the first selected date/time object is examined for the font switch, although the
        /// format is applied to all of them.
        /// </summary>
        private void ChangeFormat(int formatIndex)
        {
            int internalFormatIndex = GetInternalFormatIndex(formatIndex);
            if (internalFormatIndex == -1) return;

            var obj = ExtractPtDateTimeObject(_lbxObjectHandler.GetSelectedPtObjs()).FirstOrDefault();
            // The font name before the change is kept so a switch made while applying the format
            // can be detected afterwards.
            string previousFontName = obj?.GetFontProperty()?.FontName;

            // Determine whether the new format contains multi-byte (e.g. Japanese) characters
            // BEFORE applying it, so the pre-change formatting context is still intact.
            bool switchToMultiByte = obj is not null &&
                DateTimeFontUtil.FormatContainsMultiByteCode(
                    obj, _dateOrTime.ToPtDateTimeMode(), internalFormatIndex);

            SetDateTimePropertyToSelectedDateTime(x =>
            {
                x.Format = internalFormatIndex;
            });

            // The style is re-applied and FontAutoChangeRequested is raised only when the new
            // format has multi-byte characters and the font name differs afterwards, compared
            // ignoring case.
            if (switchToMultiByte &&
                !string.Equals(previousFontName, obj.GetFontProperty()?.FontName,
                    StringComparison.OrdinalIgnoreCase))
            {
                var font = obj.GetFontProperty();
                obj.SetFontStyle(font.Bold, font.Italic);

                FontAutoChangeRequested?.Invoke();
            }

            NotifyDateTimeObjectChanged();
        }
        
        /// <summary>
        /// Repairs already-configured date/time objects whose current format contains
        /// multi-byte characters but whose font is still single-byte.
        /// The format is left untouched.
        /// </summary>
        public bool ReconcileFontForCurrentFormatIfNeeded()
        {
            if (_lbxObjectHandler == null) return false;

            // Candidates are selected objects whose font is single-byte while their current format
            // renders multi-byte characters.
            var objs = ExtractPtDateTimeObject(_lbxObjectHandler.GetSelectedPtObjs())
                .Where(obj => !IsSelectedFontMultiByte(obj)
                              && DateTimeFontUtil.CurrentFormatContainsMultiByteCode(obj))
                .ToList();
            if (objs.Count == 0) return false;

            _undoManager?.RegisterUndoPoint();
            foreach (var obj in objs)
            {
                // Writes the unchanged property back to the object before its style is re-applied.
                obj.SetDateTimeProperty(obj.GetDateTimeProperty());

                // Re-read the font properties and re-apply the same style so the object's
                // stored font information is kept (the format itself is unchanged).
                var font = obj.GetFontProperty();
                obj.SetFontStyle(font.Bold, font.Italic);
            }

            _lbxObjectHandler.SelectedObjects.AddRange([]);
            NotifyDateTimeObjectChanged();

            bool fontChanged = objs.All(IsSelectedFontMultiByte);
            if (fontChanged) FontAutoChangeRequested?.Invoke();
            return fontChanged;
        }

        private void ChangeDateTime(DateTime dateTime)
        {
            SetDateTimePropertyToSelectedDateTime(x =>
            {
                x.Year = dateTime.Year;
                x.Month = dateTime.Month;
                x.Day = dateTime.Day;
                x.Hour = dateTime.Hour;
                x.Minute = dateTime.Minute;
            });

            NotifyDateTimeObjectChanged();
        }

        private void ChangeIsPrintCurrentDateTime(bool isPrintCurrentDateTime)
        {
            SetDateTimePropertyToSelectedDateTime(x =>
            {
                x.IsCurrentDateTimeWhenPrinting = isPrintCurrentDateTime;
                // The addition flag follows the print-current-date setting.
                x.IsAddition = isPrintCurrentDateTime && !(_additionPeriod < 0);
            });
            NotifyDateTimeObjectChanged();
        }

        private void ChangeHalfWidthDigits(bool halfWidthDigits)
        {
            SetDateTimePropertyToSelectedDateTime(x => x.IsHalfWidthDigits = halfWidthDigits);
            NotifyDateTimeObjectChanged();
        }

        /// <summary>
        /// Decides three states from the first selected date/time object: single-byte font gives
        /// disabled and shown checked; a multi-byte font with a format that renders no digits gives
        /// disabled and unchecked; otherwise enabled and showing the stored value. With nothing
        /// selected the current state stays as it is.
        /// </summary>
        private void RefreshIsHalfWidthDigitsEnabled()
        {
            var dateTimeObj = _lbxObjectHandler?.GetSelectedPtObjs()
                .OfType<LibLbx.IDateTimeObj>()
                .FirstOrDefault();
            if (dateTimeObj is null) return;

            if (!IsSelectedFontMultiByte(dateTimeObj))
            {
                SetHalfWidthDigitsDisplay(false, displayed: true);
                return;
            }

            var property = dateTimeObj.GetDateTimeProperty();
            if (property is null) return;

            if (IsKanjiOnlyFormat(dateTimeObj, property))
            {
                SetHalfWidthDigitsDisplay(false, displayed: false);
                return;
            }

            SetHalfWidthDigitsDisplay(true, property.IsHalfWidthDigits);
        }

        private void SetHalfWidthDigitsDisplay(bool isEnabled, bool displayed)
        {
            IsHalfWidthDigitsEnabled = isEnabled;
            // The backing field is set directly so the DisplayedHalfWidthDigits setter, and with
            // it the write to IsHalfWidthDigits, is bypassed.
            SetProperty(ref _displayedHalfWidthDigits, displayed, nameof(DisplayedHalfWidthDigits));
        }

        private bool IsSelectedFontMultiByte(LibLbx.IDateTimeObj dateTimeObj)
        {
            var fontName = dateTimeObj.GetFontProperty()?.FontName;
            if (!ReferenceEquals(fontName, _cachedFontName))
            {
                _cachedFontName = fontName;
                _cachedIsMultiByteFont = fontName.IsMultiByteFont();
            }

            return _cachedIsMultiByteFont;
        }

        /// <summary>
        /// Renders the stored format with the sample date or time and treats it as digit-free when
        /// the result is non-empty and holds no character that char.IsDigit accepts, which covers
        /// full-width as well as ASCII digits.
        /// </summary>
        private bool IsKanjiOnlyFormat(LibLbx.IDateTimeObj dateTimeObj, LibLbx.DateTimeProperty property)
        {
            var sampleDateTime = OptionOperator.FormatSampleDateTime;
            string sample = property.Mode == LibLbx.DateTimeMode.Date
                ? dateTimeObj.GetDateString(property.Format, sampleDateTime.Year, sampleDateTime.Month, sampleDateTime.Day)
                : dateTimeObj.GetTimeString(property.Format, sampleDateTime.Hour, sampleDateTime.Minute);
            return !string.IsNullOrEmpty(sample) && !sample.Any(char.IsDigit);
        }

        private void ChangeAdditionPeriod(uint additionPeriod)
        {
            // The sign comes from the current addition or subtraction choice; any other choice
            // leaves the value positive.
            int ptPeriod = _additionSubtraction switch
            {
                DateTimeAdditionSubtraction.Addition => (int)additionPeriod,
                DateTimeAdditionSubtraction.Subtraction => (int)additionPeriod * -1,
                _ => (int)additionPeriod,
            };
            SetDateTimePropertyToSelectedDateTime(x =>
                {
                    x.AdditionPeriod = ptPeriod;
                    x.IsAddition = additionPeriod >= 0;
                }
            );
            NotifyDateTimeObjectChanged();
        }

        private void ChangeAdditionUnitType(DateTimeUnitType unit)
        {
            SetDateTimePropertyToSelectedDateTime(x => x.AdditionUnit = unit.ToPtDateTimeUnit());
            NotifyDateTimeObjectChanged();
        }
        
        /// <summary>
        /// Normal only switches the source type; DatabaseField also picks the first merge field, or
        /// null if the list is empty, then refreshes data and reloads the addition fields from the
        /// object. Any other value only sends the change notification.
        /// </summary>
        private void ChangeAdditionPeriodSource(DateTimeAdditionPeriodSource source)
        {
            if (source == DateTimeAdditionPeriodSource.Normal)
            {
                SetDateTimePropertyToSelectedDateTime(x => x.AdditionPeriodSourceType = source.ToPtDateTimeAdditionPeriodSource());
            }

            if (source == DateTimeAdditionPeriodSource.DatabaseField)
            {
                SetDateTimePropertyToSelectedDateTime(x =>
                {
                    x.AdditionPeriodSourceType = source.ToPtDateTimeAdditionPeriodSource();
                    x.AdditionMergeFieldName = AdditionMergeFieldList.FirstOrDefault();
                });
                _lbxObjectHandler.UpdateDateTimesData();

                UpdateDateTimeProperties();
            }
            NotifyDateTimeObjectChanged();
        }

        private void ChangeAdditionMergeFieldName(string fieldName)
        {
            // The field name is written only when fields exist, the current date is printed, the
            // source is not Normal and the name is non-empty; in every other case the call does
            // nothing.
            if (AdditionMergeFieldList.Count == 0)
                return;
            if (!IsPrintCurrentDateTime)
                return;
            if (AdditionPeriodSource == DateTimeAdditionPeriodSource.Normal)
                return;
            if (string.IsNullOrEmpty(fieldName))
                return;

            SetDateTimePropertyToSelectedDateTime(x => x.AdditionMergeFieldName = fieldName);
            _lbxObjectHandler.UpdateDateTimesData();

            UpdateDateTimeProperties();

            NotifyDateTimeObjectChanged();

        }

        /// <summary>
        /// Keeps the magnitude stored on each object and only sets its sign: a stored 5 becomes -5
        /// for Subtraction and 5 for Addition, while 0 stays 0.
        /// </summary>
        private void ChangeIsAddition(DateTimeAdditionSubtraction additionSubtraction)
        {
            SetDateTimePropertyToSelectedDateTime(x => x.AdditionPeriod = additionSubtraction switch
            {
                DateTimeAdditionSubtraction.Addition => int.Abs(x.AdditionPeriod),
                DateTimeAdditionSubtraction.Subtraction => int.Abs(x.AdditionPeriod) * -1,
                _ => int.Abs(x.AdditionPeriod),
            });
            NotifyDateTimeObjectChanged();
        }

        /// <summary>
        /// Setting IsRerenderRequired to true also fires the subscription made in
        /// SubscribeSelectedObjectChanged, which refreshes the half-width checkbox state after
        /// every change.
        /// </summary>
        private void NotifyDateTimeObjectChanged()
        {
            if (_lbxObjectHandler.SelectedCells.Count > 0)
            {
                _lbxObjectHandler.UpdateCellObjsSize();
            }
            else
            {
                _lbxObjectHandler.SetModified(false);
            }
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }

        /// <summary>
        /// FormatList and _formatIndex are rebuilt under the flag; with a selected date/time object
        /// the entries are rendered by that object with the sample date, otherwise the raw names
        /// are listed.
        /// </summary>
        private void UpdateFormatList(DateTimeType type)
        {
            _updatingProperties = true;

            FormatList.Clear();
            _formatIndex = -1;

            if (_lbxObjectHandler is not null 
                && _lbxObjectHandler.GetSelectedPtObjs().OfType<LibLbx.IDateTimeObj>().FirstOrDefault() is { } dateTimeObj)
            {
                var dateTime = OptionOperator.FormatSampleDateTime;
                var formatDisplay = RawFormatList.Select(x =>
                    type == DateTimeType.Date ?
                        GetDateFormatDisplayValue(dateTimeObj, x.Value, dateTime)
                        : GetTimeFormatDisplayValue(dateTimeObj, x.Value, dateTime));
                FormatList.AddRange(formatDisplay);
            }
            else
            {
                FormatList.AddRange(RawFormatList.Select(x => x.Name));
            }

            _updatingProperties = false;
        }

        /// <summary>
        /// Both selection collections reload the properties; DatabaseData keeps the merge field
        /// list current; a rerender request refreshes the half-width state. The matching
        /// unsubscription is registered for Dispose.
        /// </summary>
        public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
        {
            _lbxObjectHandler = handler;
            _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
            {
                _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
                _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
            }));
            _lbxObjectHandler.DatabaseData
                .Subscribe(UpdateMergeFieldList)
                .AddTo(_disposables);
            _lbxObjectHandler.IsRerenderRequired
                .Where(x => x)
                .Subscribe(_ => RefreshIsHalfWidthDigitsEnabled())
                .AddTo(_disposables);
        }
        
        /// <summary>
        /// The undo manager is used without a null check when the format is reset and when
        /// properties are reloaded, so it must be set before those paths run.
        /// </summary>
        public void SetUndoManager(IUndoManager undoManager)
        {
            _undoManager = undoManager;
        }
        /// <summary>
        /// Rebuilds the list from non-joined database fields, then either falls back to a Normal
        /// source through its setter or fills in a missing field name with the first field.
        /// </summary>
        private void UpdateMergeFieldList(DataTable data)
        {
            var currentMergeFieldList = _lbxObjectHandler.Lbx.GetDatabaseFields()
                .Where(x => !x.IsJoinedField)
                .Select(x => x.FieldName)
                .ToList();
            AdditionMergeFieldList.ClearAndAddRange(currentMergeFieldList);
            
            // DataTableが変わったらリセット
            if (data.Columns.Count == 0 || !currentMergeFieldList.Contains(AdditionMergeFieldName))
            {
                AdditionPeriodSource = DateTimeAdditionPeriodSource.Normal;
            }
            // AdditionMergeFieldNameがnullの場合は、Normal化せずに先頭のフィールドをセットする
            else if (this.AdditionMergeFieldName == null)
            {
                AdditionMergeFieldName = AdditionMergeFieldList.FirstOrDefault();
            }
            
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }

        private List<LibLbx.IDateTimeObj> ExtractPtDateTimeObject(IList<LibLbx.IPtObj> collection)
        {
            return collection.OfType<LibLbx.IDateTimeObj>().ToList();
        }

        /// <summary>
        /// Fills backing fields directly, not through the setters, so loading a selection writes
        /// nothing back to the object; seconds are always reset to 0.
        /// </summary>
        private void UpdateProperties(LibLbx.IDateTimeObj datetimeObj)
        {

            var datetimeProperty = datetimeObj.GetDateTimeProperty();

            _updatingProperties = true;

            _dateOrTime = datetimeProperty.Mode.ToDateTimeType();
            UpdateFormatList(_dateOrTime);
            _formatIndex = GetSelectedFormatIndex(datetimeProperty.Format);
            _isPrintCurrentDateTime = datetimeProperty.IsCurrentDateTimeWhenPrinting;
            _isHalfWidthDigits = datetimeProperty.IsHalfWidthDigits;
            _dateTime = new DateTime(datetimeProperty.Year, datetimeProperty.Month, datetimeProperty.Day, datetimeProperty.Hour, datetimeProperty.Minute, 0);
            
            _lbxObjectHandler.UpdateDateTimesData();

            UpdateDateTimeProperties();
            RefreshIsHalfWidthDigitsEnabled();
        }

        /// <summary>
        /// Returns null when nothing date/time-like is selected or it has no property; otherwise
        /// the rendered sample, prefixed with "* " when the stored format id is one of the OS
        /// format ids for its mode.
        /// </summary>
        internal static string GetCurrentFormatDisplayValue(ILbxObjectHandler lbxObjectHandler)
        {
            var dateTime = OptionOperator.FormatSampleDateTime;
            var dateTimeObj = lbxObjectHandler?.GetSelectedPtObjs()
                ?.OfType<LibLbx.IDateTimeObj>()
                .FirstOrDefault();
            if (dateTimeObj is null) return null;

            var property = dateTimeObj.GetDateTimeProperty();
            if (property is null) return null;

            string osSystemMarker = property.Mode == LibLbx.DateTimeMode.Date
                ? OptionOperator.GetOsDateFormatIds().Contains(property.Format) ? "* " : string.Empty
                : OptionOperator.GetOsTimeFormatIds().Contains(property.Format) ? "* " : string.Empty;
            string body = property.Mode == LibLbx.DateTimeMode.Date
                ? dateTimeObj.GetDateString(property.Format, dateTime.Year, dateTime.Month, dateTime.Day)
                : dateTimeObj.GetTimeString(property.Format, dateTime.Hour, dateTime.Minute);

            return osSystemMarker + body;
        }

        internal static string GetDateFormatDisplayValue(LibLbx.IDateTimeObj dateTimeObj, int index, DateTime dateTime)
        {
            string osSystemMarker = OptionOperator.GetOsDateFormatIds().Contains(index) ? "* " : "";
            string body = dateTimeObj.GetDateString(index, dateTime.Year, dateTime.Month, dateTime.Day);
            
            return osSystemMarker + body;
        }

        internal static string GetTimeFormatDisplayValue(LibLbx.IDateTimeObj dateTimeObj, int index, DateTime dateTime)
        {
            string osSystemMarker = OptionOperator.GetOsTimeFormatIds().Contains(index) ? "* " : "";
            string body = dateTimeObj.GetTimeString(index, dateTime.Hour, dateTime.Minute);
            
            return osSystemMarker + body;
        }
        
        /// <summary>
        /// Reads the first selected date/time object, so a caller must run it only when one is
        /// selected.
        /// </summary>
        private void UpdateDateTimeProperties()
        {
            var currentSelectedDateTimeObj = ExtractPtDateTimeObject(_lbxObjectHandler.GetSelectedPtObjs())
                .FirstOrDefault();
            
            var selectedProperty = currentSelectedDateTimeObj.GetDateTimeProperty();
            
            // The period is stored as its absolute value, so a stored -4 shows as 4 with
            // Subtraction chosen.
            _additionPeriod = (uint)int.Abs(selectedProperty.AdditionPeriod);

            _additionUnit = selectedProperty.AdditionUnit.ToDateTimeUnitType();
            if (selectedProperty.AdditionPeriod != 0) // 増減が 0 の場合は加算/減算の状態を変更しない。
            {
                _additionSubtraction = selectedProperty.AdditionPeriod > 0 ? DateTimeAdditionSubtraction.Addition : DateTimeAdditionSubtraction.Subtraction;
            }

            _additionPeriodSource = selectedProperty.AdditionPeriodSourceType.ToDateTimeAdditionPeriodSourceType();
            _additionMergeFieldName = selectedProperty.AdditionMergeFieldName;

            // 取得した値がリストにない場合はリセットする
            if (_additionPeriodSource == DateTimeAdditionPeriodSource.DatabaseField
                && !AdditionMergeFieldList.Contains(_additionMergeFieldName))
            {
                // A DatabaseField source whose field is not in the current list is shown as
                // Normal, while the object itself is left unchanged here.
                _additionPeriodSource = DateTimeAdditionPeriodSource.Normal;
            }

            // Passing null to RaisePropertyChanged announces that every property changed, so
            // bindings re-read all fields loaded above.
            _undoManager.MergeRegisterUndoPointAction(() => RaisePropertyChanged(null));

            _updatingProperties = false;
        }

        private void SelectedObjectChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var selectedDateTimeList = ExtractPtDateTimeObject(_lbxObjectHandler.GetSelectedPtObjs());
            
            // With no date/time object or with several selected, the previously shown values are
            // kept.
            if (selectedDateTimeList.Count == 1)
            {
                var datetimeObj = selectedDateTimeList[0];
                UpdateProperties(datetimeObj);
            }
        }

        private readonly CompositeDisposable _disposables = new();

        /// <summary>
        /// Removes the collection event handlers and ends the Rx subscriptions made in
        /// SubscribeSelectedObjectChanged.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
