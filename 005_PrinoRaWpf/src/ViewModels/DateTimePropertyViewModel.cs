/*
 * Binds the date/time panel to the PtDateTimeObjectProperty that arrives as a navigation
 * parameter, and handles the optional step of adding or subtracting a period. OnNavigatedTo
 * creates almost every reactive property, so they stay null until navigation, and several null
 * checks depend on that. The date and time radio buttons write DateOrTime to the model. A
 * DateOrTime change in the model rebuilds the unit list, re-syncs both radios and re-selects the
 * unit index. GetDifferenceFromDefault compares the current state with the stored date/time
 * defaults. Combo boxes work with indices, which private converters map to and from enum values by
 * list position.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Models;
using static PrinoRa.Wpf.Models.DefaultSettings;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class DateTimePropertyViewModel : ObjectPropertyViewModel
{
  /// <summary>
  /// List order fixes the combo indices, 0 for Normal and 1 for DatabaseField. Both source
  /// converters and the list built in OnNavigatedTo depend on that order.
  /// </summary>
  private readonly List<DateTimeAdditionPeriodSource> _additionPeriodSourceList =
    [DateTimeAdditionPeriodSource.Normal, DateTimeAdditionPeriodSource.DatabaseField];

  /// <summary>
  /// Units offered in date mode; a unit's position here is its combo index while DateOrTime is
  /// Date.
  /// </summary>
  private readonly List<DateTimeUnitType> _additionDateUnits = new()
  {
    DateTimeUnitType.Minute, DateTimeUnitType.Hour, DateTimeUnitType.Day,
    DateTimeUnitType.Week, DateTimeUnitType.Month, DateTimeUnitType.Year
  };

  /// <summary>
  /// Time mode offers only Minute and Hour, which keep the same indices 0 and 1 they have in the
  /// date list.
  /// </summary>
  private readonly List<DateTimeUnitType> _additionTimeUnits = new()
  {
    DateTimeUnitType.Minute, DateTimeUnitType.Hour
  };

  /// <summary>
  /// Position gives the combo index: 0 for Addition, 1 for Subtraction.
  /// </summary>
  private readonly List<DateTimeAdditionSubtraction> _additionSubtraction = new()
  {
    DateTimeAdditionSubtraction.Addition, DateTimeAdditionSubtraction.Subtraction
  };

  private MergeFieldProperty? _mergeFieldProperty;
  private PtDateTimeObjectProperty? _ptDateTimeObjectProperty;
  private readonly OptionModel _optionModel;
  public override string Header => Resource.ELblObjPnlDTDateDT;
  public override PtObjectType ObjectType => PtObjectType.DateTime;

  public ObservableCollection<string> FormatList { get; set; }
  public ReactiveProperty<bool> IsDateRadioButtonChecked { get; set; }
  public ReactiveProperty<bool> IsTimeRadioButtonChecked { get; set; }
  public ReactiveProperty<int> SelectedFormatIndex { get; set; }
  public ReactiveProperty<bool> IsPrintCurrentDateTimeChecked { get; set; }
  public ReactiveProperty<bool> IsHalfWidthDigitsChecked { get; set; }
  public ReactiveProperty<bool> IsHalfWidthDigitsDisplayed { get; set; }
  public ReadOnlyReactiveProperty<bool> IsHalfWidthDigitsEnabled { get; set; }
  public ReactiveProperty<System.DateTime> SelectedDate { get; set; }
  public ObservableCollection<int> HourItemList { get; } = new(Enumerable.Range(0, 24));
  public ObservableCollection<int> MinuteItemList { get; } = new(Enumerable.Range(0, 60));
  public ReactiveProperty<int> SelectedHourIndex { get; set; }
  public ReactiveProperty<int> SelectedMinuteIndex { get; set; }
  public ObservableCollection<DateTimeObjectInputMethodInfo> AdditionPeriodSourceList { get; } = new();
  public ReactiveProperty<int> SelectedAdditionPeriodSourceIndex { get; set; }
  public ObservableCollectionExtended<string> AdditionMergeFieldList { get; set; }
  public ReactiveProperty<string?> AdditionMergeFieldName { get; set; }
  public ReadOnlyReactiveProperty<bool> IsAdditionMergeFieldVisible { get; set; }
  public ReactiveProperty<bool> EnableAdditionSubtraction { get; set; }
  public ReactiveProperty<uint> AdditionPeriod { get; set; }
  /// <summary>
  /// ClampAdditionPeriod enforces this upper bound when a value is written back to the model.
  /// </summary>
  public uint MaxAdditionPeriod => 9999;
  public uint MinAdditionPeriod => 0;
  public ObservableCollection<LocalizedEnum<DateTimeUnitType>> AdditionUnits { get; } = new();

  /// <summary>
  /// Chosen from the model's current mode, so it requires navigation to have set the model. For
  /// example, index 2 means Day in date mode but lies outside the time list.
  /// </summary>
  private List<DateTimeUnitType> AdditionUnitList =>
    _ptDateTimeObjectProperty!.DateOrTime == DateTimeType.Time ? _additionTimeUnits : _additionDateUnits;

  public ReactiveProperty<int> SelectedAdditionUnitsIndex { get; set; }

  public ObservableCollection<LocalizedEnum<DateTimeAdditionSubtraction>> AdditionSubtraction { get; } = new();
  public ReactiveProperty<int> SelectedAdditionSubstactionIndex { get; set; }

  protected override ObjectPropertyViewModel? GetSetAsDefaultPartner() =>
    this.FindPartnerInSameRegion<TextPropertyViewModel>();

  public virtual bool ReconcileFontForCurrentFormatIfNeeded() =>
    _ptDateTimeObjectProperty!.ReconcileFontForCurrentFormatIfNeeded();

  /// <summary>
  /// When the reconcile call returns true, the base default-saving step is skipped for this call.
  /// </summary>
  protected override void SetAsDefault()
  {
    if (ReconcileFontForCurrentFormatIfNeeded()) return;
    base.SetAsDefault();
  }

  /// <summary>
  /// Returns only the items whose current value differs from the stored date/time default. The
  /// result is empty before navigation, because the radio properties are still null, or when the
  /// options hold no date/time defaults.
  /// </summary>
  protected override DefaultSettingItem[] GetDifferenceFromDefault()
  {
    var itemList = new List<DefaultSettingItem>();

    if (IsDateRadioButtonChecked is null || IsTimeRadioButtonChecked is null)
    {
      return itemList.ToArray();
    }

    var dateTimeSetting = _optionModel.OptionData?.DefaultSettings.DateTimeObject;
    if (dateTimeSetting is null)
      return itemList.ToArray();

    // Anything not checked as Date counts as Time.
    var dateTimeType = IsDateRadioButtonChecked.Value ? DateTimeType.Date : DateTimeType.Time;
    // The defaults must contain an EnumOption keyed "DateTimeType", because First throws when none
    // matches.
    bool isDateTypeChanged =
      dateTimeSetting.Items.OfType<EnumOption<DateTimeType>>().First(item => item.Key == "DateTimeType").EnumValue !=
      dateTimeType;

    // Items and ItemTypes are read in parallel by index, so ItemTypes must be at least as long as
    // Items.
    for (int i = 0; i < dateTimeSetting.Items.Count; i++)
    {
      var itemType = dateTimeSetting.ItemTypes[i];
      // Keeps the stored choice list for enum-based items; it is null for other item kinds.
      var options = (dateTimeSetting.Items[i] as EnumOptionBase)?.Options.ToArray();
      // A null result skips the item. The format is skipped when there is no selection, or when
      // index 0 is selected and the stored default is null. Otherwise the format id comes from the
      // date or time id table at the selected index; for example, index 3 in date mode gives
      // AllDateFormatIds[3]. Half-width digits are skipped while they are disabled.
      DefaultSettingItem? settingItem = itemType switch
      {
        ItemType.DateTimeType => new EnumOption<DateTimeType>(itemType, dateTimeType, options),
        ItemType.DateTimeFormat => (SelectedFormatIndex is null || SelectedFormatIndex.Value < 0 ||
                                    (SelectedFormatIndex.Value == 0 && dateTimeSetting.Items[i].Value is null))
          ? null
          : new DateTimeFormatOption(itemType,
            (IsDateRadioButtonChecked.Value ? DefaultSettings.AllDateFormatIds : DefaultSettings.AllTimeFormatIds)[
              SelectedFormatIndex.Value])
          {
            DisplayValue = PtDateTimeObjectProperty.GetCurrentFormatDisplayValue(_lbxObjectHandler)
          },
        ItemType.PrintDateTime => IsPrintCurrentDateTimeChecked is null
          ? null
          : new BoolOption(itemType, IsPrintCurrentDateTimeChecked.Value),
        ItemType.HalfWidthDigits => IsHalfWidthDigitsChecked is null || IsHalfWidthDigitsEnabled?.Value == false
          ? null
          : new BoolOption(itemType, IsHalfWidthDigitsChecked.Value),
        _ => null
      };
      if (settingItem is not null)
      {
        // The format is reported even when its value is equal if the mode changed, because the
        // same index then points into the other format table.
        if (!settingItem.Value!.Equals(dateTimeSetting.Items[i].Value) ||
            (itemType == ItemType.DateTimeFormat && isDateTypeChanged))
        {
          // Carries the defaults' family over so the item is shown under the same display names.
          settingItem.DisplayNameFamily = dateTimeSetting.Family;
          itemList.Add(settingItem);
        }
      }
    }

    return itemList.ToArray();
  }

  public DateTimePropertyViewModel(OptionModel optionModel) : base(false) => _optionModel = optionModel;

  /// <summary>
  /// Expects the "DateTimeProperty" and "MergeFieldProperty" parameters; the code dereferences both
  /// without checks.
  /// </summary>
  public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
  {
    base.OnNavigatedTo(navigationContext);
    _ptDateTimeObjectProperty = navigationContext.Parameters["DateTimeProperty"] as PtDateTimeObjectProperty;
    _mergeFieldProperty = navigationContext.Parameters["MergeFieldProperty"] as MergeFieldProperty;
    var property = _ptDateTimeObjectProperty!;

    FormatList = property.FormatList;
    // Both radios start from the model's mode. Their subscriptions push only a checked state back
    // into DateOrTime.
    IsDateRadioButtonChecked = new ReactiveProperty<bool>(property.DateOrTime == DateTimeType.Date).AddTo(_disposables);
    IsTimeRadioButtonChecked = new ReactiveProperty<bool>(property.DateOrTime == DateTimeType.Time).AddTo(_disposables);
    IsDateRadioButtonChecked.Subscribe(OnDateRadioButtonChecked).AddTo(_disposables);
    IsTimeRadioButtonChecked.Subscribe(OnTimeRadioButtonChecked).AddTo(_disposables);
    // Two-way bindings: the view changes the model, and model changes reach the view.
    SelectedFormatIndex = property.ToReactivePropertyAsSynchronized(x => x.FormatIndex).AddTo(_disposables);
    IsPrintCurrentDateTimeChecked = property.ToReactivePropertyAsSynchronized(x => x.IsPrintCurrentDateTime).AddTo(_disposables);
    IsHalfWidthDigitsChecked = property.ToReactivePropertyAsSynchronized(x => x.IsHalfWidthDigits).AddTo(_disposables);
    IsHalfWidthDigitsDisplayed = property.ToReactivePropertyAsSynchronized(x => x.DisplayedHalfWidthDigits).AddTo(_disposables);
    IsHalfWidthDigitsEnabled = property.ObserveProperty(x => x.IsHalfWidthDigitsEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
    // Skip(1) drops the value emitted on subscription, so focus returns to the view only on later
    // changes.
    IsPrintCurrentDateTimeChecked.Skip(1).Subscribe(FocusViewOnChanged).AddTo(_disposables);
    IsHalfWidthDigitsDisplayed.Skip(1).Subscribe(FocusViewOnChanged).AddTo(_disposables);
    // A picked date is written back with the model's current hour, minute and second through
    // CombineWithCurrentTime.
    SelectedDate = property.ToReactivePropertyAsSynchronized(x => x.DateTime, x => x, CombineWithCurrentTime).AddTo(_disposables);
    SelectedHourIndex = property.ToReactivePropertyAsSynchronized(x => x.Hour).AddTo(_disposables);
    SelectedMinuteIndex = property.ToReactivePropertyAsSynchronized(x => x.Minute).AddTo(_disposables);

    // Addition: the source list marks the database entry selectable only while merge fields exist.
    AdditionPeriodSourceList.Clear();
    // Each entry starts with the current merge-field visibility as its selectable flag. The
    // subscription below keeps the database entry updated afterwards.
    AdditionPeriodSourceList.AddRange(_additionPeriodSourceList.Select(ToInputMethodInfo));
    _mergeFieldProperty!.IsMergeFieldVisible.Subscribe(UpdateDBMethodSelectability).AddTo(_disposables);
    // Maps the source to its position in _additionPeriodSourceList, and passes Normal as the
    // fallback for index-to-source conversion.
    SelectedAdditionPeriodSourceIndex = property.ToReactivePropertyAsSynchronized(x => x.AdditionPeriodSource,
      AdditionPeriodSourceToIndex, IndexToAdditionPeriodSource).AddTo(_disposables);
    AdditionMergeFieldList = property.AdditionMergeFieldList;
    AdditionMergeFieldName = property.ToReactivePropertyAsSynchronized(x => x.AdditionMergeFieldName).AddTo(_disposables);
    // Shows the merge-field picker only while the model's source is DatabaseField.
    IsAdditionMergeFieldVisible = property.ObserveProperty(x => x.AdditionPeriodSource)
      .Select(x => x == DateTimeAdditionPeriodSource.DatabaseField).ToReadOnlyReactiveProperty().AddTo(_disposables);
    // Values above 9999 are clamped when written to the model; for example, 12000 is stored as
    // 9999.
    AdditionPeriod = property.ToReactivePropertyAsSynchronized(x => x.AdditionPeriod, x => x, ClampAdditionPeriod).AddTo(_disposables);
    // Adding or subtracting means something only with a period to add, typed or from a field.
    EnableAdditionSubtraction = property.PropertyChangedAsObservable().Select(_ => Unit.Default).StartWith(Unit.Default)
      .Select(_ => property.AdditionPeriod != 0 || property.AdditionPeriodSource == DateTimeAdditionPeriodSource.DatabaseField)
      .ToReactiveProperty().AddTo(_disposables);
    // Filled before the index binding so that index 0 and 1 refer to existing entries.
    AdditionSubtraction.Clear();
    AdditionSubtraction.AddRange(LocalizedEnum.CreateList(_additionSubtraction));
    SelectedAdditionSubstactionIndex = property.ToReactivePropertyAsSynchronized(x => x.AdditionSubtraction,
      AdditionSubtractionToIndex, IndexToAdditionSubtraction).AddTo(_disposables);
    // OnDateOrTimeChanged fills AdditionUnits before the unit index is joined to the model.
    property.ObserveProperty(x => x.DateOrTime).Subscribe(OnDateOrTimeChanged).AddTo(_disposables);
    // The mapping goes through AdditionUnitList, so the same index converts to a different unit
    // depending on the mode.
    SelectedAdditionUnitsIndex = property.ToReactivePropertyAsSynchronized(x => x.AdditionUnit,
      AdditionUnitToIndex, IndexToAdditionUnit).AddTo(_disposables);

    // Any model property change re-evaluates whether "set as default" can run.
    property.PropertyChangedAsObservable().Select(_ => Unit.Default).Subscribe(OnSetAsDefaultConditionChanged).AddTo(_disposables);
    // A null name notifies every property, so the view picks up the objects created above.
    RaisePropertyChanged(null);
  }

  /// <summary>
  /// Finds the DatabaseField entry and sets whether it can be selected. Nothing happens when the
  /// list or the entry is missing.
  /// </summary>
  private void UpdateDBMethodSelectability(bool isSelectable)
  {
    var databaseFieldInfo = AdditionPeriodSourceList is null
      ? null
      : LocalizedEnum.From<DateTimeObjectInputMethodInfo, DateTimeAdditionPeriodSource>(AdditionPeriodSourceList,
        DateTimeAdditionPeriodSource.DatabaseField);
    if (databaseFieldInfo is null)
      return;
    databaseFieldInfo.IsSelectable = isSelectable;
  }

  /// <summary>
  /// Only a checked state writes to the model; unchecking the other radio is ignored, so one switch
  /// sets DateOrTime once.
  /// </summary>
  private void OnDateRadioButtonChecked(bool isChecked)
  {
    if (isChecked)
      _ptDateTimeObjectProperty!.DateOrTime = DateTimeType.Date;
  }

  private void OnTimeRadioButtonChecked(bool isChecked)
  {
    if (isChecked)
      _ptDateTimeObjectProperty!.DateOrTime = DateTimeType.Time;
  }

  /// <summary>
  /// Rebuilds the unit list for the new mode, syncs the radios, then re-selects the model's unit.
  /// The first call comes from the subscription made before SelectedAdditionUnitsIndex exists,
  /// hence the null check.
  /// </summary>
  private void OnDateOrTimeChanged(DateTimeType type)
  {
    AdditionUnits.Clear();
    AdditionUnits.AddRange(LocalizedEnum.CreateList(AdditionUnitList));
    switch (type)
    {
      case DateTimeType.Date:
        // The other radio is cleared first. Setting a radio true re-enters
        // OnDateRadioButtonChecked or OnTimeRadioButtonChecked, which write back the same mode.
        IsTimeRadioButtonChecked!.Value = false;
        IsDateRadioButtonChecked!.Value = true;
        break;
      case DateTimeType.Time:
        IsDateRadioButtonChecked!.Value = false;
        IsTimeRadioButtonChecked!.Value = true;
        break;
    }

    if (SelectedAdditionUnitsIndex is not null)
    {
      var index = AdditionUnitList.IndexOf(_ptDateTimeObjectProperty!.AdditionUnit);
      // A unit missing from the new list falls back to index 0. For example, Day in time mode
      // gives index 0, which is Minute.
      SelectedAdditionUnitsIndex.Value = index == -1 ? 0 : index;
    }
  }

  /// <summary>
  /// Only the date part comes from the picker; the time of day is kept from the model.
  /// </summary>
  private System.DateTime CombineWithCurrentTime(System.DateTime date) => new(date.Year, date.Month, date.Day,
    _ptDateTimeObjectProperty!.DateTime.Hour, _ptDateTimeObjectProperty!.DateTime.Minute,
    _ptDateTimeObjectProperty!.DateTime.Second);

  private void FocusViewOnChanged(bool value) => FocusView();

  private uint ClampAdditionPeriod(uint period) => System.Math.Min(period, MaxAdditionPeriod);

  /// <summary>
  /// Returns -1 for a unit that the current mode does not offer.
  /// </summary>
  private int AdditionUnitToIndex(DateTimeUnitType unit) => AdditionUnitList.IndexOf(unit);

  /// <summary>
  /// Falls back to the model's current unit, or to Day when no model is set.
  /// </summary>
  private DateTimeUnitType IndexToAdditionUnit(int index) => AdditionUnitList.Get(index, _ptDateTimeObjectProperty?.AdditionUnit ?? DateTimeUnitType.Day);

  private int AdditionSubtractionToIndex(DateTimeAdditionSubtraction value) => _additionSubtraction.IndexOf(value);

  private DateTimeAdditionSubtraction IndexToAdditionSubtraction(int index) =>
    _additionSubtraction.Get(index, DateTimeAdditionSubtraction.Addition);

  /// <summary>
  /// New entries are selectable only when merge fields are visible at creation time.
  /// </summary>
  private DateTimeObjectInputMethodInfo ToInputMethodInfo(DateTimeAdditionPeriodSource source) =>
    new(source, _mergeFieldProperty.IsMergeFieldVisible?.Value ?? false);

  private int AdditionPeriodSourceToIndex(DateTimeAdditionPeriodSource source) => _additionPeriodSourceList.IndexOf(source);

  private DateTimeAdditionPeriodSource IndexToAdditionPeriodSource(int index) =>
    _additionPeriodSourceList.Get(index, DateTimeAdditionPeriodSource.Normal);

  private void OnSetAsDefaultConditionChanged(Unit unit) => RaiseSetAsDefaultCanExecuteChanged();
}
