/*
 * Lets a WPF view edit a label's printer, media, tape length, margins, orientation and media
 * status by mirroring a LabelSettingProperty model through reactive properties. The constructor
 * sets up all bindings once. Editable values get two-way synchronized properties, limits and
 * derived flags get read-only observers, and event-aggregator subscriptions handle unit changes
 * and window-wide label requests. OnNavigatedTo later supplies the label handler, undo manager and
 * file model that the model's Initialize needs, and may tie the selected media to a view-settings
 * indicator. Since IsNavigationTarget returns true, the same instance is reused, so state stored
 * on navigation carries over to later navigations.
 */
using LibLbx;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using LbxViewBase.Wpf.Models;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using LbxViewBase.Wpf.Util;

namespace PrinoRa.Wpf.ViewModels
{
    public class LabelSettingViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Current display unit, read from the application info service at construction and
        /// replaced whenever a unit-change event arrives; every unit-dependent property below reads
        /// it on each access.
        /// </summary>
        private DisplayUnit _displayUnit;

        /// <summary>
        /// [追加]
        /// </summary>
        private ILbxObjectHandler _lbxObjectHandler;

        /// <summary>
        /// [追加]
        /// </summary>
        private IUndoManager _undoManager;
        private readonly IWindowService _windowService;


        public LabelSettingProperty LabelSettingProperty { get; set; }
        public ObservableCollectionExtended<PrinterInfoDisplayModel> InstalledPrinters { get; }
        public ReactiveProperty<PrinterInfoDisplayModel> SelectedPrinter { get; }

        public ObservableCollectionExtended<PaperDisplayModel> SupportMedias { get; }
        public ReactiveProperty<string> SelectedPrinterImagePath { get; }
        public ReactiveProperty<PaperDisplayModel> SelectedMedia { get; }
        public ReactiveProperty<LabelColorCombination> SelectedColor { get; }

        public ReactiveProperty<double> SelectedTapeLength { get; }
        public ReadOnlyReactiveProperty<double> MaximumTapeLength { get; }
        public ReadOnlyReactiveProperty<double> MinimumTapeLength { get; }
        public ReactiveProperty<double> SelectedTapeMargin { get; }
        public ReadOnlyReactiveProperty<double> MaximumTapeMargin { get; }
        public ReadOnlyReactiveProperty<double> MinimumTapeMargin { get; }
        public ReactiveProperty<bool> IsIndividualMarginAvailable { get; }
        public ReadOnlyReactiveProperty<double> MaximumLeftMargin { get; }
        public ReadOnlyReactiveProperty<double> MinimumLeftMargin { get; }
        public ReadOnlyReactiveProperty<double> MaximumTopMargin { get; }
        public ReadOnlyReactiveProperty<double> MinimumTopMargin { get; }
        public ReadOnlyReactiveProperty<double> MaximumRightMargin { get; }
        public ReadOnlyReactiveProperty<double> MinimumRightMargin { get; }
        public ReadOnlyReactiveProperty<double> MaximumBottomMargin { get; }
        public ReadOnlyReactiveProperty<double> MinimumBottomMargin { get; }
        public ReactiveProperty<double> SelectedLeftMargin { get; }
        public ReactiveProperty<double> SelectedRightMargin { get; }
        public ReactiveProperty<double> SelectedTopMargin { get; }
        public ReactiveProperty<double> SelectedBottomMargin { get; }
        public ReactiveProperty<bool> SelectableFixLength { get; }
        public ReactiveProperty<bool> SelectedFixLength { get; }
        public ReactiveProperty<bool> IsPortrait { get; }
        public ReactiveProperty<bool> IsQLPrinter { get; }
        public ReadOnlyReactiveProperty<bool> IsPrinterMediaMismatch { get; }
        /// <summary>
        /// The unit-dependent members give mm a step of 1.0 and Decimal 1, and any other unit a
        /// step of 0.1 and Decimal 2; GeneralUnitText is the enum member's name.
        /// </summary>
        public string GeneralUnitText => _displayUnit.ToString();
        public string MediaDisplayMemberName => _displayUnit == DisplayUnit.Mm ? nameof(PaperDisplayModel.MmName) : nameof(PaperDisplayModel.InchName);
        public double NumericUpDownStep => _displayUnit == DisplayUnit.Mm ? 1.0 : 0.1;
        public double Decimal => _displayUnit == DisplayUnit.Mm ? 1 : 2;

        public DelegateCommand CheckMediaCommand { get; }
        public ReactiveProperty<bool> IsMediaDetectionAvailable { get; }
        /// <summary>
        /// Built once in the constructor with one entry per MediaStatusType value, so
        /// SelectedMediaStatus never has to create entries.
        /// </summary>
        private List<MediaRemainDetection> MediaStatusList { get; }

        /// <summary>
        /// Computed on each read, so it only refreshes in the view because the constructor raises
        /// PropertyChanged for it whenever the model's MediaStatus changes.
        /// </summary>
        public MediaRemainDetection SelectedMediaStatus => LocalizedEnum.From(MediaStatusList, LabelSettingProperty.MediaStatus);


        /// <summary>
        /// [追加]
        /// カットライン設定画面の起動
        /// </summary>
        public DelegateCommand OpenCutlineSettingsCommand { get; }

        /// <summary>
        /// [追加]
        /// カットライン設定の使用可否
        /// </summary>
        public ReadOnlyReactiveProperty<bool> CanCutline { get; }

        /// <summary>
        /// Collects the model, the reactive properties and the subscriptions created in the
        /// constructor so they share one lifetime.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Assigning a new Disposable disposes the one it replaces, so at most one
        /// media-to-indicator subscription is live at a time.
        /// </summary>
        private readonly SerialDisposable _viewSettingsSubscription = new SerialDisposable();

        /// <summary>
        /// Every bindable member mirrors LabelSettingProperty, which writes each change into the
        /// label through the handler that OnNavigatedTo hands it.
        /// </summary>
        public LabelSettingViewModel(LabelSettingProperty labelSettingProperty, IWindowService windowService, IDialogService dialogService, IApplicationInfoService applicationInfoService, IEventAggregator eventAggregator)
        {
            _windowService = windowService;
            _displayUnit = applicationInfoService.GetUnit();
            // The model is registered in the same container as the subscriptions, so disposing the
            // container also disposes the model.
            LabelSettingProperty = labelSettingProperty.AddTo(_disposables);
            // The unit is pushed into the model before any binding is created, so the first values
            // observed are already in the current unit.
            LabelSettingProperty.Unit = _displayUnit;

            // The lists are rebuilt whenever the model refills its own, before it raises the
            // selections that are looked up in them.
            InstalledPrinters = new ObservableCollectionExtended<PrinterInfoDisplayModel>();
            // Each change wraps every printer afresh, so display entries are new objects and
            // selections must be matched by name, not by reference.
            LabelSettingProperty.InstalledPrinters.CollectionChangedAsObservable()
                .Subscribe(_ => InstalledPrinters.ClearAndAddRange(LabelSettingProperty.InstalledPrinters.Select(p => new PrinterInfoDisplayModel(p)))).AddTo(_disposables);
            SupportMedias = new ObservableCollectionExtended<PaperDisplayModel>();
            LabelSettingProperty.SupportMedias.CollectionChangedAsObservable()
                .Subscribe(_ => SupportMedias.ClearAndAddRange(LabelSettingProperty.SupportMedias.Select(p => new PaperDisplayModel(p, () => _displayUnit)))).AddTo(_disposables);

            // Convert maps the model's printer to the display entry with the same Name, or to null
            // if none matches; convert-back unwraps the entry's Value. For example, a model
            // printer named "A" binds to the entry whose Value.Name is "A".
            SelectedPrinter = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedPrinter,
                p => p == null ? null : InstalledPrinters.FirstOrDefault(d => d.Value.Name == p.Name), d => d?.Value).AddTo(_disposables);
            SelectedPrinterImagePath = LabelSettingProperty.ObserveProperty(x => x.SelectedPrinterImagePath).ToReactiveProperty().AddTo(_disposables);
            // Media are matched by Id in the same way as printers, and a missing match yields
            // null.
            SelectedMedia = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedMedia,
                m => m == null ? null : SupportMedias.FirstOrDefault(d => d.Value.Id == m.Id), d => d?.Value).AddTo(_disposables);
            SelectedColor = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedColor).AddTo(_disposables);

            // Editable values use two-way synchronization, so a view edit writes straight into the
            // model and a model change reaches the view.
            SelectedTapeLength = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedTapeLength).AddTo(_disposables);
            // The limits are read-only mirrors; only the model changes them, for example after a
            // printer or media switch.
            MaximumTapeLength = LabelSettingProperty.ObserveProperty(x => x.MaximumTapeLength).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MinimumTapeLength = LabelSettingProperty.ObserveProperty(x => x.MinimumTapeLength).ToReadOnlyReactiveProperty().AddTo(_disposables);
            SelectedTapeMargin = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedTapeMargin).AddTo(_disposables);
            MaximumTapeMargin = LabelSettingProperty.ObserveProperty(x => x.MaximumTapeMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MinimumTapeMargin = LabelSettingProperty.ObserveProperty(x => x.MinimumTapeMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MaximumLeftMargin = LabelSettingProperty.ObserveProperty(x => x.MaximumLeftMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MinimumLeftMargin = LabelSettingProperty.ObserveProperty(x => x.MinimumLeftMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MaximumTopMargin = LabelSettingProperty.ObserveProperty(x => x.MaximumTopMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MinimumTopMargin = LabelSettingProperty.ObserveProperty(x => x.MinimumTopMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MaximumRightMargin = LabelSettingProperty.ObserveProperty(x => x.MaximumRightMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MinimumRightMargin = LabelSettingProperty.ObserveProperty(x => x.MinimumRightMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MaximumBottomMargin = LabelSettingProperty.ObserveProperty(x => x.MaximumBottomMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            MinimumBottomMargin = LabelSettingProperty.ObserveProperty(x => x.MinimumBottomMargin).ToReadOnlyReactiveProperty().AddTo(_disposables);
            SelectedLeftMargin = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedLeftMargin).AddTo(_disposables);
            SelectedRightMargin = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedRightMargin).AddTo(_disposables);
            SelectedTopMargin = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedTopMargin).AddTo(_disposables);
            SelectedBottomMargin = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedBottomMargin).AddTo(_disposables);
            // Individual margins can be set when the sheet leaves room beyond the minimum on both
            // axes.
            IsIndividualMarginAvailable = LabelSettingProperty.ObserveProperty(x => x.MaximumLeftMargin)
                .Select(_ => LabelSettingProperty.MaximumLeftMargin > LabelSettingProperty.MinimumLeftMargin && LabelSettingProperty.MaximumTopMargin > LabelSettingProperty.MinimumTopMargin)
                .ToReactiveProperty().AddTo(_disposables);
            SelectableFixLength = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectableFixLength).AddTo(_disposables);
            SelectedFixLength = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.SelectedFixLength).AddTo(_disposables);
            IsPortrait = LabelSettingProperty.ToReactivePropertyAsSynchronized(x => x.IsPortrait).AddTo(_disposables);
            // Null printers yield false; otherwise PrinterUtil decides from the model string.
            IsQLPrinter = LabelSettingProperty.ObserveProperty(x => x.SelectedPrinter)
                .Select(p => p != null && PrinterUtil.IsQLOrQL2Printer(p.Model)).ToReactiveProperty().AddTo(_disposables);
            IsPrinterMediaMismatch = LabelSettingProperty.ObserveProperty(x => x.IsPrinterMediaMismatch).ToReadOnlyReactiveProperty().AddTo(_disposables);

            // TD and RJ printers never report their media, so the check is offered for the others.
            IsMediaDetectionAvailable = LabelSettingProperty.ObserveProperty(x => x.SelectedPrinter)
                .Select(p => p != null && !PrinterUtil.IsTDOrRJPrinter(p.Model)).ToReactiveProperty().AddTo(_disposables);
            MediaStatusList = EnumUtil.GetValues<MediaStatusType>().Select(s => new MediaRemainDetection(s)).ToList();
            // The observed value is ignored; the notification just makes the view re-read the
            // computed SelectedMediaStatus.
            LabelSettingProperty.ObserveProperty(x => x.MediaStatus).Subscribe(_ => RaisePropertyChanged(nameof(SelectedMediaStatus))).AddTo(_disposables);
            // The active window is found at execution time and passed to CheckMedia; if no window
            // is active, null is passed.
            CheckMediaCommand = new DelegateCommand(() => LabelSettingProperty.CheckMedia(Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)));

            // Re-evaluated whenever the model's selected media changes, using that media's
            // CanCutline result.
            CanCutline = LabelSettingProperty.ObserveProperty(x => x.SelectedMedia).Select(m => m.CanCutline()).ToReadOnlyReactiveProperty().AddTo(_disposables);
            OpenCutlineSettingsCommand = new DelegateCommand(() =>
            {
                // The handler and undo manager are passed under the keys "ILbxObjectHandler" and
                // "UndoManager"; both fields stay null until OnNavigatedTo has stored them.
                var parameters = new DialogParameters();
                parameters.Add("ILbxObjectHandler", _lbxObjectHandler);
                parameters.Add("UndoManager", _undoManager);
                dialogService.ShowDialog("CutlineSettingsView", parameters);
            }, () => CanCutline.Value);
            // DelegateCommand does not watch CanCutline by itself, so each new value must trigger
            // CanExecuteChanged or the button state would go stale.
            CanCutline.Subscribe(_ => OpenCutlineSettingsCommand.RaiseCanExecuteChanged()).AddTo(_disposables);

            // The media names and the spinners follow a unit change made in the options.
            eventAggregator.GetEvent<PubSubEvent<DisplayUnit>>().Subscribe(unit =>
            {
                _displayUnit = unit;
                LabelSettingProperty.Unit = unit;
                // A null property name tells WPF that all properties changed, so the unit text,
                // display member name, step and Decimal are all re-read.
                RaisePropertyChanged(null);
            }).AddTo(_disposables);

            // Of the window-wide label events, only those naming this window's handler are answered:
            // "new from the current label" stages the settings for the next window, and closing
            // records them as the last edited label.
            eventAggregator.GetEvent<CaptureCurrentLabelForNewEvent>().Subscribe(handler =>
            {
                // The handlers are compared by reference, so each window only reacts to requests
                // carrying the handler it was given on navigation.
                if (handler == _lbxObjectHandler)
                    LabelSettingProperty.CaptureCurrentLabelForNew();
            }).AddTo(_disposables);
            eventAggregator.GetEvent<SaveLastEditLabelEvent>().Subscribe(handler =>
            {
                if (handler == _lbxObjectHandler)
                    LabelSettingProperty.SaveLastEditLabel();
            }).AddTo(_disposables);
        }

        /// <summary>
        /// Forwards to the model; the null-conditional call makes this a no-op if the model
        /// property has been set to null.
        /// </summary>
        public void FocusView()
        {
            LabelSettingProperty?.FocusView();
        }



        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // All three parameters must be present with the right types; if any is missing,
            // nothing is stored and Initialize is skipped, but the view-settings step below still
            // runs.
            if (navigationContext.Parameters["LbxObjectHandler"] is ILbxObjectHandler lbxObjectHandler &&
               navigationContext.Parameters["UndoManager"] is IUndoManager undoManager &&
               navigationContext.Parameters["LoadFileModel"] is LoadFileModel loadFileModel)
            {
                // [追加]
                // 基底のプロパティに保存
                _lbxObjectHandler = lbxObjectHandler;

                // [追加]
                // 基底のプロパティに保存
                _undoManager = undoManager;


                // Passes the unit held at this moment, which may differ from the one at
                // construction if a unit-change event arrived in between.
                LabelSettingProperty.Initialize(lbxObjectHandler, undoManager, _displayUnit, loadFileModel);
            }

            // [追加]
            // LbxViewSettings と媒体名の同期。SelectedMedia に値が入っている間は維持する通知を流し続ける。
            object viewSettingsObj = navigationContext.Parameters["LbxViewSettings"];
            // Without an LbxViewSettings parameter, the subscription from an earlier navigation is
            // left in place.
            if (viewSettingsObj is LbxViewSettings viewSettings)
            {
                // Each navigation replaces the previous subscription, because IsNavigationTarget
                // returns true and the same instance is reused. Null media is skipped, so the
                // indicator keeps the last non-null name.
                _viewSettingsSubscription.Disposable = SelectedMedia
                    .Where(x => x != null)
                    .Subscribe(x =>
                    {
                        // The indicator receives the display entry's ToString result each time
                        // SelectedMedia takes a non-null value.
                        viewSettings.LabelInfoIndicatorString = x.ToString();
                    });
            }
        }

        /// <summary>
        /// インスタンス再使用の可否判定
        /// false で毎回新インスタンスを生成する動作に戻す
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>
        /// Nothing is torn down on leaving, so the subscriptions and stored handler stay active for
        /// the next navigation to this instance.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }

    /// <summary>
    /// [追加]
    /// IF: ラベルデータ保存RQ
    /// IF:保存元の特定に LbxObjectHandler 使用
    /// </summary>
    public class SaveLastEditLabelEvent : PubSubEvent<ILbxObjectHandler> { }

    /// <summary>
    /// [追加]
    /// IF: ラベルデータ保存RS
    /// </summary>
    public class LastEditLabelSavedEvent : PubSubEvent { }

    /// <summary>
    /// [追加]
    /// IF: ラベルデータ取得RQ
    /// IF:取得元の特定に LbxObjectHandler 使用
    /// </summary>
    public class CaptureCurrentLabelForNewEvent : PubSubEvent<ILbxObjectHandler> { }

    /// <summary>
    /// A localized media-status entry that also carries the name of an icon resource for statuses
    /// that need one.
    /// </summary>
    public class MediaRemainDetection : LocalizedEnum<MediaStatusType>
    {
        public string MediaStatusIconName { get; }
        public MediaRemainDetection(MediaStatusType statusType) : base(statusType)
        {
            // Only NearEmpty and Empty get an icon resource name; every other status maps to null,
            // meaning no icon.
            MediaStatusIconName = statusType switch
            {
                MediaStatusType.NearEmpty => "MediaStatusNearEmptyDrawingImage",
                MediaStatusType.Empty => "MediaStatusChangeDrawingImage",
                _ => null
            };
        }
    }
}
