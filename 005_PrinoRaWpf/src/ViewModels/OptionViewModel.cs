/*
 * Backs the options dialog by binding most of its controls two-way to the shared Preference
 * object, so every edit lands in that object at once. Because of that live binding, the dialog
 * ends in one of two ways. OK pushes the values to the label object handler, saves them and
 * publishes them through the event aggregator. Cancel, or a close without OK, reloads the saved
 * options over the edited ones. Grid intervals, in-store barcode format lists, the settings search
 * and the date-time font checks are kept in step by Rx subscriptions that are all disposed when
 * the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using LbxViewBase.Wpf.Interface;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Models;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace PrinoRa.Wpf.ViewModels
{
    /// <summary>
    /// Prism dialog view model: OnDialogOpened must run before OK is pressed, since it supplies the
    /// label object handler that OK writes to, and OnDialogClosed releases every subscription the
    /// constructor makes.
    /// </summary>
    public class OptionViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Upper limit on entries in DefinedFormatList, default formats included; at this count
        /// CreateInstoreCodeCommand cannot execute.
        /// </summary>
        private const int MaxInstoreCodeCount = 10;
        /// <summary>
        /// Shared option object that the synchronized properties write to on every change, not only
        /// on OK.
        /// </summary>
        private readonly Preference _optionData;
        private readonly IWin32Service _win32Service;
        /// <summary>
        /// Assigned from the dialog parameters in OnDialogOpened, so it is unset while the
        /// constructor runs.
        /// </summary>
        private ILbxObjectHandler _lbxObjectHandler;
        private readonly IApplicationInfoService _applicationInfoService;
        private readonly IInstoreCodeInfoService _instoreCodeInfoService;
        private readonly IWindowService _windowService;
        private readonly List<OptionSearchItem> _allSearchItems = [];
        private List<string> _jan8DefaultFormatNameList = [];
        private List<string> _jan13DefaultFormatNameList = [];
        private InstoreCodeProperty _instoreCodeProperty;
        /// <summary>
        /// Set once the dialog has either saved or restored the options, so CanCloseDialog does not
        /// reload them a second time.
        /// </summary>
        private bool _optionDataUpdated;
        /// <summary>
        /// Raised while RefreshGridIntervalForUnit sets the combo index, so that setting it does
        /// not overwrite the stored GridInterval.
        /// </summary>
        private bool _suppressGridIntervalWriteBack;
        /// <summary>
        /// Reloads the saved options into the option model, undoing edits the two-way bindings have
        /// already written.
        /// </summary>
        private readonly Action _restoreOriginalForCancel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new();

        public string Title => Resource.DlgOptGnlOpt;

        public event Action<IDialogResult> RequestClose;

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand OKCommand { get; }

        public ReactiveProperty<GeneralStartUp> OnStartUp { get; }

        public ReactiveProperty<StartupCopiesBehavior> StartupCopiesBehavior { get; }

        public ReactiveProperty<PaperSetting> DefaultPaperSetting { get; }

        /// <summary>
        /// Maps the stored paper setting type to the value shown in the dialog; any type other than
        /// the two named ones is shown as FromPrinter.
        /// </summary>
        private static PaperSetting ToPaperSetting(DefaultPaperSettingType type) =>
            type switch
            {
                DefaultPaperSettingType.FromDriverDefault => PaperSetting.FromDriverDefault,
                DefaultPaperSettingType.FromLastSetting => PaperSetting.FromLastSetting,
                _ => PaperSetting.FromPrinter,
            };

        /// <summary>
        /// Inverse of ToPaperSetting; any unmatched setting is stored as FromPrinter.
        /// </summary>
        private static DefaultPaperSettingType ToDefaultPaperSettingType(PaperSetting setting) =>
            setting switch
            {
                PaperSetting.FromDriverDefault => DefaultPaperSettingType.FromDriverDefault,
                PaperSetting.FromLastSetting => DefaultPaperSettingType.FromLastSetting,
                _ => DefaultPaperSettingType.FromPrinter,
            };

        public ReactiveProperty<GeneralUnit> Unit { get; }
        public ReactiveProperty<string> SelectedUILanguage { get; }
        public ReactiveProperty<string> SelectedContentLanguage { get; }


        public ObservableCollection<string> UILanguageList { get; } = [];
        public ObservableCollection<string> ContentsLanguageList { get; } = [];

        public ReactiveProperty<bool> IsAlignToGuidesChecked { get; }
        public ReactiveProperty<bool> IsAutoResizeChecked { get; }
        public ReactiveProperty<AlignmentMode> Alignment { get; }
        public ReactiveProperty<bool> IsShowObjBorderChecked { get; }

        public ReactiveProperty<bool> IsShowAttributeIconChecked { get; }

        public ReactiveProperty<bool> IsShowGridChecked { get; }
        /// <summary>
        /// Grid-interval options are stored as canonical reference values (mm, inch) and shown
        /// in the active unit; switching the unit re-derives the combo list / selection.
        /// </summary>
        public ReactiveProperty<int> SelectedGridIntervalIndex { get; }
        public ObservableCollection<string> GridIntervalList { get; } = [];

        /// <summary>
        /// Each preset holds a matching mm and inch value; the combo index is the array index, and
        /// stored values are matched by Mm only.
        /// </summary>
        private static readonly GridInterval[] GridIntervalPresets =
        [
            new GridInterval { Mm = 1, Inch = 0.05 },
            new GridInterval { Mm = 2, Inch = 0.10 },
            new GridInterval { Mm = 5, Inch = 0.25 },
            new GridInterval { Mm = 10, Inch = 0.5 },
            new GridInterval { Mm = 20, Inch = 1.0 }
        ];

        public ReactiveProperty<bool> IsShowExtendedTabChecked { get; }
        public ReactiveProperty<bool> IsSaveCreatedLabels { get; }
        public ReactiveProperty<bool> IsUpdateChecked { get; }
        public ReactiveProperty<TextClickBehavior> TextClickAction { get; }
        public DefaultSettings DefaultSettings { get; }

        public ReactiveProperty<string> SelectedDataType { get; }

        public ReactiveProperty<string> SelectedTimeType { get; }

        public ReactiveProperty<bool> IsNumberSeparatorChecked { get; }

        public ObservableCollection<string> DataTypeList { get; } = [];
        public ObservableCollection<string> TimeTypeList { get; } = [];

        public ReactiveProperty<int> NewDatabaseRow { get; }

        public ReactiveProperty<int> NewDatabaseColumn { get; }

        public ReactiveProperty<string> LayoutPath { get; }

        public ReactiveProperty<string> DatabasePath { get; }

        public ReactiveProperty<string> ImagePath { get; }

        public DelegateCommand<string> OpenFileCommand { get; }

        public ReactiveProperty<AppMode> Mode { get; }
        public ReactiveProperty<uint> TaxRate { get; }

        public ObservableCollection<LocalizedEnum<ProtocolType>> ProtocolList { get; } = [];

        public ReactiveProperty<LocalizedEnum<ProtocolType>> SelectedProtocol { get; }

        public ObservableCollectionExtended<string> DefinedFormatList { get; } = [];

        public ReactiveProperty<int> SelectedFormatIndex { get; }

        public DelegateCommand CreateInstoreCodeCommand { get; }

        public DelegateCommand DeleteInstoreCodeCommand { get; }

        public ReactiveProperty<bool> IsTransferOptionSelected { get; }

        public ReactiveProperty<bool> IsViewOptionSelected { get; }
        public ReactiveProperty<bool> IsUserDefaultDateTimeOptionSelected { get; }
        private ReactiveProperty<bool> CanDeleteInstoreCode { get; }

        public ReactiveProperty<string> SearchText { get; }
        public ObservableCollection<OptionSearchItem> SearchResults { get; } = [];
        public ReactiveProperty<bool> IsSearchPopupOpen { get; }
        public DelegateCommand ClearSearchCommand { get; }

        public OptionViewModel(OptionModel optionModel, IWin32Service win32Service,
            IApplicationInfoService applicationInfoService,
            IEventAggregator eventAggregator,
            ILogManager logManager,
            IDialogService dialogService,
            IWindowService windowService,
            IInstoreCodeInfoService instoreCodeInfoService)
        {
            _optionData = optionModel.OptionData;
            _win32Service = win32Service;
            _applicationInfoService = applicationInfoService;
            _instoreCodeInfoService = instoreCodeInfoService;
            _windowService = windowService;

            TaxRate = new ReactiveProperty<uint>(_applicationInfoService.GetTaxRate()).AddTo(_disposables);
            SelectedProtocol = new ReactiveProperty<LocalizedEnum<ProtocolType>>().AddTo(_disposables);
            SelectedFormatIndex = new ReactiveProperty<int>().AddTo(_disposables);
            IsTransferOptionSelected = new ReactiveProperty<bool>().AddTo(_disposables);
            IsViewOptionSelected = new ReactiveProperty<bool>().AddTo(_disposables);
            IsUserDefaultDateTimeOptionSelected = new ReactiveProperty<bool>().AddTo(_disposables);
            CanDeleteInstoreCode = new ReactiveProperty<bool>().AddTo(_disposables);
            SearchText = new ReactiveProperty<string>(string.Empty).AddTo(_disposables);
            IsSearchPopupOpen = new ReactiveProperty<bool>(false).AddTo(_disposables);
            // マルチスレッドで走っているRxを纏める（SynchronizationContext.Current をキャプチャ）
            var context = SynchronizationContext.Current;
            // null の場合、Rx を使わない（通常発生しない）
            if (context != null)
            {
                // The search runs 100 ms after typing pauses; null becomes empty text and
                // unchanged text is dropped. Results are then built on the captured UI context,
                // because the throttle emits on a timer thread.
                SearchText.Throttle(TimeSpan.FromMilliseconds(100))
                    .Select(text => text ?? "")
                            .DistinctUntilChanged()
                            .ObserveOn(context)
                            .Subscribe(UpdateSearchResults)
                            .AddTo(_disposables);
            }
            // ClearSearch updates the results directly rather than waiting for the throttle to
            // fire.
            ClearSearchCommand = new DelegateCommand(ClearSearch);
            ProtocolList = new ObservableCollection<LocalizedEnum<ProtocolType>>(LocalizedEnum.CreateList<ProtocolType>());
            // Starts with the first protocol so UpdateDefinedFormatList has a protocol when
            // InitComboBoxList runs next.
            SelectedProtocol.Value = ProtocolList[0];
            // Must come after SelectedProtocol and SelectedFormatIndex exist, because it loads the
            // format list and resets the selection.
            InitComboBoxList();

            // General
            OnStartUp = _optionData.ToReactivePropertyAsSynchronized(x => x.General.OnStartUp)
                .AddTo(_disposables);
            StartupCopiesBehavior = _optionData.ToReactivePropertyAsSynchronized(x => x.General.StartupCopiesBehavior)
                .AddTo(_disposables);
            // The stored DefaultPaperSettingType is converted to PaperSetting for display and
            // converted back when the user changes it.
            DefaultPaperSetting = _optionData.ToReactivePropertyAsSynchronized(
                x => x.General.DefaultPaperSetting,
                x => ToPaperSetting(x),
                x => ToDefaultPaperSettingType(x))
                .AddTo(_disposables);
            // Only "mm" reads as millimetres; any other stored text, null included, reads as Inch,
            // and writing back stores "mm" or "inch".
            Unit = _optionData.ToReactivePropertyAsSynchronized(x => x.General.Unit, x => x == "mm" ? GeneralUnit.Mm : GeneralUnit.Inch, x => x == GeneralUnit.Mm ? "mm" : "inch")
                .AddTo(_disposables);
            // Stored language key to display name through the dictionary; writing back takes the
            // first key whose name matches, or the default key if none does.
            SelectedUILanguage = _optionData.ToReactivePropertyAsSynchronized(x => x.General.UILanguage,
                    x => OptionOperator.UILanguages.Get(x ?? "", null),
                    x => OptionOperator.UILanguages.FirstOrDefault(kv => kv.Value == x).Key)
                .AddTo(_disposables);
            // Same as the UI language, but compares the Name of each content language entry.
            SelectedContentLanguage = _optionData.ToReactivePropertyAsSynchronized(x => x.General.ContentsLanguage,
                    x => OptionOperator.ContentLanguages.Get(x ?? "", null)?.Name,
                    x => OptionOperator.ContentLanguages.FirstOrDefault(kv => kv.Value.Name == x).Key)
                .AddTo(_disposables);

            Alignment = _optionData.ToReactivePropertyAsSynchronized(x => x.General.Alignment).AddTo(_disposables);
            IsAutoResizeChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsAutoResize).AddTo(_disposables);
            IsAlignToGuidesChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsAlignToGuides).AddTo(_disposables);
            IsShowObjBorderChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsShowObjBorder).AddTo(_disposables);
            IsShowAttributeIconChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsShowAttributeIcon).AddTo(_disposables);
            IsShowGridChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsShowGrid).AddTo(_disposables);
            // Not bound to the option data; the subscription below writes the chosen preset into
            // GridInterval.
            SelectedGridIntervalIndex = new ReactiveProperty<int>().AddTo(_disposables);
            // This subscription fires at once with index 0 while GridIntervalList is still empty,
            // so the range check discards that first value. Out-of-range values that appear while
            // the list is cleared are dropped by the same check.
            SelectedGridIntervalIndex.Subscribe(index =>
            {
                if (_suppressGridIntervalWriteBack || index < 0 || index >= GridIntervalList.Count)
                {
                    return;
                }
                _optionData.General.GridInterval = GridIntervalPresets[index];
            }).AddTo(_disposables);
            // Fills the list and selects the current interval before unit changes are watched.
            RefreshGridIntervalForUnit(Unit.Value);
            // Skip(1) drops the replayed current unit, which the call above already handled; later
            // unit changes rebuild the list in the new unit.
            Unit.Skip(1).Subscribe(RefreshGridIntervalForUnit).AddTo(_disposables);
            IsShowExtendedTabChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsShowExtendedPropertyTab).AddTo(_disposables);
            IsSaveCreatedLabels = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsSaveCreatedLabels).AddTo(_disposables);
            IsUpdateChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.General.IsUpdateChecked).AddTo(_disposables);
            TextClickAction = _optionData.ToReactivePropertyAsSynchronized(x => x.General.TextClickAction).AddTo(_disposables);
            // Used by reference, so edits in the defaults tabs change the option data directly.
            DefaultSettings = _optionData.DefaultSettings;
            if (DefaultSettings != null)
            {
                // The event may be raised from a background thread; OnFontAutoChangeRequested
                // moves the work to the UI thread.
                DefaultSettings.FontAutoChangeRequested += OnFontAutoChangeRequested;
                DefaultSettings.SubscribeDateTimeFontConsistency();

                // 年月日時分秒タブを最初から開かれた場合も整合化を適用する
                IsUserDefaultDateTimeOptionSelected
                    .Where(isSelected => isSelected)
                    .Subscribe(_ => DefaultSettings.EnsureDateTimeFontConsistency())
                    .AddTo(_disposables);
            }

            // Database
            SelectedDataType = _optionData.ToReactivePropertyAsSynchronized(x => x.Database.DataType,
                x => OptionOperator.DateTypes.FirstOrDefault(y => y.Value == x).Key,
                    x => OptionOperator.DateTypes.Get(x ?? "", 0)).AddTo(_disposables);
            // Same display-to-value mapping as the data type, using the time type dictionary.
            SelectedTimeType = _optionData.ToReactivePropertyAsSynchronized(x => x.Database.TimeType,
                    x => OptionOperator.TimeTypes.FirstOrDefault(y => y.Value == x).Key,
                    x => OptionOperator.TimeTypes.Get(x ?? "", 0)).AddTo(_disposables);
            IsNumberSeparatorChecked = _optionData.ToReactivePropertyAsSynchronized(x => x.Database.IsNumberSeparator).AddTo(_disposables);
            NewDatabaseRow = _optionData.ToReactivePropertyAsSynchronized(x => x.Database.NewDatabaseRow).AddTo(_disposables);
            NewDatabaseColumn = _optionData.ToReactivePropertyAsSynchronized(x => x.Database.NewDatabaseColumn).AddTo(_disposables);

            // Base Folder
            LayoutPath = _optionData.ToReactivePropertyAsSynchronized(x => x.BasePath.LayoutPath).AddTo(_disposables);
            DatabasePath = _optionData.ToReactivePropertyAsSynchronized(x => x.BasePath.DatabasePath).AddTo(_disposables);
            ImagePath = _optionData.ToReactivePropertyAsSynchronized(x => x.BasePath.ImagePath).AddTo(_disposables);

            // Mode and TaxRate are not bound to the option data; OK writes them through the
            // application info service.
            Mode = new ReactiveProperty<AppMode>(_applicationInfoService.GetMode()).AddTo(_disposables);

            // 保存したデータに戻すcallback
            _restoreOriginalForCancel = () => OptionOperator.LoadOptionModel(optionModel, applicationInfoService);

            // Reloads the saved options first and then marks them handled, so CanCloseDialog does
            // not reload them again when the dialog closes.
            CancelCommand = new DelegateCommand(() =>
            {
                _restoreOriginalForCancel();
                _optionDataUpdated = true;
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            });

            OKCommand = new DelegateCommand(() =>
            {
                // When a date-time font conflict is found and fixed, the date-time tab is shown
                // with a notice and nothing is saved; the user must press OK again.
                if (DefaultSettings != null && DefaultSettings.RefreshAndFixDateTimeFontInconsistency())
                {
                    IsUserDefaultDateTimeOptionSelected.Value = true;
                    _windowService.ShowFontAutoChangeDialog(null);
                    return;
                }

                // Compared against the saved preference before SaveOptionModel runs; after the
                // save both values would match and the change would not be logged.
                var savedIsSaveCreatedLabels = applicationInfoService.GetPreference().General.IsSaveCreatedLabels;
                if (IsSaveCreatedLabels.Value != savedIsSaveCreatedLabels)
                {
                    var logType = IsSaveCreatedLabels.Value ? MiscLogType.OptionHistoryOn : MiscLogType.OptionHistoryOff;
                    logManager.SendMiscLog(logType);
                }

                // Pushes the edited display and database options to the label object handler
                // received in OnDialogOpened. The last argument is true only when alignment is
                // Guide.
                _lbxObjectHandler.SetOption(_optionData.Database.DataType, _optionData.Database.TimeType,
                    _optionData.Database.IsNumberSeparator, _optionData.General.IsShowObjBorder,
                    _optionData.General.IsShowAttributeIcon, _optionData.General.IsAlignToGuides,
                    _optionData.General.IsAutoResize, _optionData.General.Alignment == AlignmentMode.Guide);
                OptionOperator.SaveOptionModel(optionModel, applicationInfoService);
                _optionDataUpdated = true;
                applicationInfoService.SetMode(Mode.Value);
                applicationInfoService.SetTaxRate(TaxRate.Value);

                // Read after the save, then published twice: once as DisplayUnit, and once mapped
                // to LbxViewUnit, where Mm stays Mm and any other unit becomes Inch.
                var displayUnit = applicationInfoService.GetUnit();
                var lbxViewUnit = displayUnit == DisplayUnit.Mm ? LbxViewUnit.Mm : LbxViewUnit.Inch;
                eventAggregator.GetEvent<PubSubEvent<DisplayUnit>>().Publish(displayUnit);
                eventAggregator.GetEvent<PubSubEvent<LbxViewUnit>>().Publish(lbxViewUnit);
                eventAggregator.GetEvent<PubSubEvent<General>>().Publish(_optionData.General);
                eventAggregator.GetEvent<PubSubEvent<AppMode>>().Publish(Mode.Value);
                eventAggregator.GetEvent<PubSubEvent<DefaultSettings>>().Publish(_optionData.DefaultSettings);
                RequestClose.Invoke(new DialogResult(ButtonResult.OK));
            });

            // The command parameter picks the path to fill from the chosen folder; a parameter
            // other than layout, database or image does nothing.
            OpenFileCommand = new DelegateCommand<string>(val =>
            {
                _win32Service.FolderBrowserDialog(folder =>
                {
                    switch (val)
                    {
                        case "layout":
                            LayoutPath.Value = folder;
                            break;
                        case "database":
                            DatabasePath.Value = folder;
                            break;
                        case "image":
                            ImagePath.Value = folder;
                            break;
                    }
                });
            });

            // Opens the user-defined format dialog with the selected protocol and the current
            // in-store code property. Only an OK result reloads the list.
            CreateInstoreCodeCommand = new DelegateCommand(() =>
            {
                var dialogParameters = new DialogParameters
                {
                    { "ProtocolType", SelectedProtocol.Value.ModelValue },
                    { "InstoreCodeProperty", _instoreCodeProperty }
                };
                dialogService.ShowDialog("UserDefinedInstoreCodeView", dialogParameters, result =>
                {
                    if (result.Result == ButtonResult.OK)
                    {
                        UpdateDefinedFormatList();
                        // The open in-store code dialog lists the new format too.
                        _instoreCodeProperty?.UpdateFormatInfo();
                    }
                });
            }, () => DefinedFormatList.Count < MaxInstoreCodeCount);

            // Needs a selected row; asks for confirmation with %1 in the message replaced by the
            // format name, then deletes by protocol name and format name.
            DeleteInstoreCodeCommand = new DelegateCommand(() =>
            {
                if (SelectedFormatIndex.Value < 0)
                {
                    return;
                }
                var formatName = DefinedFormatList[SelectedFormatIndex.Value];
                var message = Resource.DlgOptTransferCustomBarcodeDeleteMessage.Replace("%1", formatName);
                if (windowService.ShowSimpleQuestionDialog(message, null, null) != ButtonResult.OK)
                {
                    return;
                }
                var protocolName = SelectedProtocol.Value.ModelValue.ToString();
                _instoreCodeInfoService.DeleteUserDefinedInfo(protocolName, formatName);
                UpdateDefinedFormatList();
                // Lets the in-store code property drop the format that was just removed.
                _instoreCodeProperty?.RemoveFormatInfo();
            }, () => DefinedFormatList.Count > 0 && CanDeleteInstoreCode.Value);

            // DelegateCommand does not observe CanDeleteInstoreCode, so every change of it must
            // re-raise CanExecuteChanged on the delete command.
            CanDeleteInstoreCode.Subscribe(_ => DeleteInstoreCodeCommand.RaiseCanExecuteChanged()).AddTo(_disposables);
            SelectedFormatIndex.Subscribe(UpdateCanDeleteValue).AddTo(_disposables);
            // Subscribe replays the current protocol, so the list is loaded once more here; later
            // protocol changes reload it as well.
            SelectedProtocol.Subscribe(_ => UpdateDefinedFormatList()).AddTo(_disposables);
            // Adding or removing formats can change whether the selected row is deletable; the
            // handler is detached when _disposables is disposed.
            DefinedFormatList.CollectionChanged += DefinedFormatListChanged;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(
                () => DefinedFormatList.CollectionChanged -= DefinedFormatListChanged));
        }

        
        /// <summary>
        /// Never blocks closing. If neither OK nor Cancel ran, for example when the window is
        /// closed directly, the saved options are restored so that live edits are discarded.
        /// </summary>
        public bool CanCloseDialog()
        {
            if (!_optionDataUpdated)
            {
                _restoreOriginalForCancel();
                _optionDataUpdated = true;
            }

            return true;
        }

        /// <summary>
        /// Detaches the DefaultSettings handlers, which outlive this view model, then disposes
        /// every property, subscription and collection handler it created.
        /// </summary>
        public void OnDialogClosed()
        {
            if (DefaultSettings != null)
            {
                DefaultSettings.FontAutoChangeRequested -= OnFontAutoChangeRequested;
                DefaultSettings.UnsubscribeDateTimeFontConsistency();
            }
            _disposables.Dispose();
        }


        /// <summary>
        /// Each flag parameter that is true opens its matching tab. A missing in-store code
        /// property leaves the one already held unchanged, and DefaultSettings is refreshed from
        /// the label object handler.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("LbxObjectHandler");
            var isInstoreCodeSetting = parameters.GetValue<bool>("isInstoreCodeSetting");
            if (isInstoreCodeSetting)
            {
                IsTransferOptionSelected.Value = true;
            }
            var isViewSetting = parameters.GetValue<bool>("isViewSetting");
            if (isViewSetting)
            {
                IsViewOptionSelected.Value = true;
            }
            var instoreInfo = parameters.GetValue<InstoreCodeProperty>("InstoreCodeProperty");
            if (instoreInfo != null)
            {
                _instoreCodeProperty = instoreInfo;
            }

            DefaultSettings.Refresh(_lbxObjectHandler);
        }


        /// <summary>
        /// Replaces the full search index (null counts as empty) and reruns the current query so
        /// the results match the new items.
        /// </summary>
        public void SetAllSearchItems(IEnumerable<OptionSearchItem> items)
        {
            _allSearchItems.Clear();
            _allSearchItems.AddRange(items ?? Array.Empty<OptionSearchItem>());
            UpdateSearchResults(SearchText.Value);
        }

        public void ClearSearch()
        {
            SearchText.Value = string.Empty;
            UpdateSearchResults(string.Empty);
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on the trimmed text, so "grid" finds "Show
        /// Grid". Empty text closes the popup; any other text opens it, even when nothing matches.
        /// </summary>
        private void UpdateSearchResults(string text)
        {
            SearchResults.Clear();
            var normalized = text?.Trim() ?? string.Empty;
            if (string.IsNullOrEmpty(normalized))
            {
                IsSearchPopupOpen.Value = false;
                return;
            }

            foreach (var item in _allSearchItems)
            {
                if (item.ItemDisplay.Contains(normalized, StringComparison.OrdinalIgnoreCase))
                {
                    SearchResults.Add(item);
                }
            }
            IsSearchPopupOpen.Value = true;
        }

        /// <summary>
        /// Fills the combo lists from the option dictionaries and caches the default JAN8 and JAN13
        /// format names, which UpdateDefinedFormatList and UpdateCanDeleteValue rely on.
        /// </summary>
        private void InitComboBoxList()
        {
            UILanguageList.AddRange(OptionOperator.UILanguages.Values);
            var contentLanguages = OptionOperator.ContentLanguages.Values.Select(x => x.Name);
            ContentsLanguageList.AddRange(contentLanguages);
            DataTypeList.AddRange(OptionOperator.DateTypes.Keys);
            TimeTypeList.AddRange(OptionOperator.TimeTypes.Keys);

            _jan8DefaultFormatNameList = [.. CustomBarcodeUtil.GetJan8DefaultFormat().Select(x => x.FormatName)];
            _jan13DefaultFormatNameList = [.. CustomBarcodeUtil.GetJan13DefaultFormat().Select(x => x.FormatName)];

            UpdateDefinedFormatList();
            // Index -1 means no row is selected, which keeps the delete command disabled.
            SelectedFormatIndex.Value = -1; //未選択状態で開始する
        }

        private void DefinedFormatListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCanDeleteValue(SelectedFormatIndex.Value);
        }

        /// <summary>
        /// BeginInvoke queues the check on the UI thread. ApplyDateTimeFontAutoChange decides again
        /// whether a change applies, so a repeated request shows the dialog only when it returns
        /// true.
        /// </summary>
        private void OnFontAutoChangeRequested()
        {
            // バックグラウンドスレッドからも発火し得ますのでUIスレッドに乗せ、再実行時はメソッドで判定します。
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                if (DefaultSettings.ApplyDateTimeFontAutoChange())
                {
                    _windowService.ShowFontAutoChangeDialog(PersistDateTimeFontDefaultImmediately);
                }
            }));
        }

        /// <summary>
        /// Copies only the confirmed date-time FontName from the displayed defaults into a freshly
        /// read preference and stores it. If either item is missing or is not a StringOption,
        /// nothing is written.
        /// </summary>
        private void PersistDateTimeFontDefaultImmediately()
        {
            // ユーザー操作（フォント・素材選択）に関わらず、確定した年月日時分秒のフォントを即座にプリファレンスへ反映
            if (DefaultSettings.DateTimeTextObject.Items.FirstOrDefault(i => i.Key == "FontName") is not DefaultSettings.StringOption displayOption)
            {
                return;
            }
            var pref = _applicationInfoService.GetPreference();
            if (pref.DefaultSettings.DateTimeTextObject.Items.FirstOrDefault(i => i.Key == "FontName") is not DefaultSettings.StringOption prefOption)
            {
                return;
            }
            prefOption.Value = displayOption.Value;
            _applicationInfoService.UpdatePreference(pref);
        }

        /// <summary>
        /// Default formats for the selected protocol cannot be deleted; user-defined ones can. For
        /// a protocol other than JAN13 or JAN8 the flag is left as it was.
        /// </summary>
        private void UpdateCanDeleteValue(int index)
        {
            if (index == -1 || DefinedFormatList.Count == 0)
            {
                CanDeleteInstoreCode.Value = false;
                return;
            }

            var protocolType = SelectedProtocol.Value.ModelValue;
            var name = DefinedFormatList[index];
            if (protocolType == ProtocolType.JAN13)
            {
                CanDeleteInstoreCode.Value = !_jan13DefaultFormatNameList.Contains(name);
            }
            else if (protocolType == ProtocolType.JAN8)
            {
                CanDeleteInstoreCode.Value = !_jan8DefaultFormatNameList.Contains(name);
            }
        }

        /// <summary>
        /// Rebuilds the list from the protocol's default format names, followed by its user-defined
        /// formats. The null-conditional calls cover the first run from InitComboBoxList, before
        /// the commands exist.
        /// </summary>
        private void UpdateDefinedFormatList()
        {
            if (SelectedProtocol == null)
            {
                return;
            }
            DefinedFormatList.Clear();
            var protocolType = SelectedProtocol.Value.ModelValue;
            var lang = _applicationInfoService.GetPreference().General.UILanguage;
            // インストアコードの項目名は日本語固定のため英語では追加しない
            if (lang == "ja")
            {
                if (protocolType == ProtocolType.JAN13)
                {
                    DefinedFormatList.AddRange(_jan13DefaultFormatNameList);
                }
                else if (protocolType == ProtocolType.JAN8)
                {
                    DefinedFormatList.AddRange(_jan8DefaultFormatNameList);
                }
            }

            // Looked up by the protocol's enum name; a null result adds nothing.
            var userDefinedList = _instoreCodeInfoService.GetUserDefinedInfo(protocolType.ToString());
            if (userDefinedList != null)
            {
                DefinedFormatList.AddRange(userDefinedList.Select(x => x.FormatName).ToList());
            }
            CreateInstoreCodeCommand?.RaiseCanExecuteChanged();
            DeleteInstoreCodeCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Rebuilds the combo text for the unit and selects the preset whose Mm equals the stored
        /// interval. If none matches, the default interval's preset is selected instead, and -1 is
        /// selected if that is not found either.
        /// </summary>
        private void RefreshGridIntervalForUnit(GeneralUnit unit)
        {
            var isMm = unit == GeneralUnit.Mm;
            var current = _optionData.General.GridInterval;

            UpdateGridIntervalList(isMm);

            var index = Array.FindIndex(GridIntervalPresets, x => x.Mm == current.Mm);
            if (index < 0)
            {
                index = Array.FindIndex(GridIntervalPresets, x => x.Mm == GridInterval.Default.Mm);
            }

            // The flag keeps the write-back subscription from storing the selected preset, so a
            // stored interval that matches no preset keeps its value.
            _suppressGridIntervalWriteBack = true;
            SelectedGridIntervalIndex.Value = index;
            _suppressGridIntervalWriteBack = false;
        }

        /// <summary>
        /// 現在の単位で表示する格子間隔リストを組み直す。
        /// 格子間隔そのものの値は変更しない。
        /// </summary>
        private void UpdateGridIntervalList(bool isMm)
        {
            GridIntervalList.Clear();
            var unitText = isMm ? "mm" : "inch";
            foreach (var preset in GridIntervalPresets)
            {
                var value = isMm ? preset.Mm : preset.Inch;
                // Whole numbers keep one decimal and others print as they are, so 1 mm shows as
                // "1.0 mm", 0.05 inch as "0.05 inch" and 1.0 inch as "1.0 inch".
                var display = value == Math.Truncate(value)
                    ? value.ToString("0.0", CultureInfo.InvariantCulture)
                    : value.ToString(CultureInfo.InvariantCulture);
                GridIntervalList.Add(display + " " + unitText);
            }
        }
    }
}
