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
    /// <summary>
    /// Settings panel for the current label. It gets its document handler, undo manager and file
    /// model through Prism navigation parameters rather than the constructor.
    /// </summary>
    public class LabelSettingViewModel : BindableBase, INavigationAware
    {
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
        public string GeneralUnitText => _displayUnit.ToString();
        /// <summary>
        /// Names the PaperDisplayModel property that the media list shows, so the list text follows
        /// the current display unit.
        /// </summary>
        public string MediaDisplayMemberName => _displayUnit == DisplayUnit.Mm ? nameof(PaperDisplayModel.MmName) : nameof(PaperDisplayModel.InchName);
        /// <summary>
        /// Spinner step and decimal places follow the unit. In Mm the step is 1.0 with 1 decimal
        /// place; otherwise the step is 0.1 with 2.
        /// </summary>
        public double NumericUpDownStep => _displayUnit == DisplayUnit.Mm ? 1.0 : 0.1;
        public double Decimal => _displayUnit == DisplayUnit.Mm ? 1 : 2;

        public DelegateCommand CheckMediaCommand { get; }
        public ReactiveProperty<bool> IsMediaDetectionAvailable { get; }
        private List<MediaRemainDetection> MediaStatusList { get; }

        /// <summary>
        /// Looked up fresh on every read from the current MediaStatus, so the view only updates
        /// when a change notification is raised for it.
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

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Builds the label settings model. Of the window-wide label events, only those naming this
        /// window's handler are answered: "new from the current label" stages the settings for the
        /// next window, and closing records them as the last edited label.
        /// </summary>
        public LabelSettingViewModel(IDirectoryPathService directoryPathService, IPrinterInfoProvider printerInfoProvider, IAddMediaColorService addMediaService, IWindowService windowService, IApplicationInfoService applicationInfoService, IPendingLabelSettingService pendingLabelSettingService, IEventAggregator eventAggregator)
        {
            _windowService = windowService;
            _displayUnit = applicationInfoService.GetUnit();
            LabelSettingProperty = new LabelSettingProperty(directoryPathService, printerInfoProvider, addMediaService, windowService, applicationInfoService, pendingLabelSettingService).AddTo(_disposables);

            eventAggregator.GetEvent<CaptureCurrentLabelForNewEvent>().Subscribe(handler =>
            {
                if (handler == _lbxObjectHandler)
                    LabelSettingProperty.CaptureCurrentLabelForNew();
            }).AddTo(_disposables);
            eventAggregator.GetEvent<SaveLastEditLabelEvent>().Subscribe(handler =>
            {
                if (handler == _lbxObjectHandler)
                    LabelSettingProperty.SaveLastEditLabel();
            }).AddTo(_disposables);
        }

        public void FocusView()
        {
            // Null-conditional, so calling this before LabelSettingProperty is assigned does
            // nothing.
            LabelSettingProperty?.FocusView();
        }



        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // All three parameters must be present with the right types; if any one is missing,
            // the handler, undo manager and LabelSettingProperty are all left unchanged.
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


                // LabelSettingProperty must already be assigned here, because this line
                // dereferences it without a null check, unlike FocusView.
                LabelSettingProperty.Initialize(lbxObjectHandler, undoManager, _displayUnit, loadFileModel);
            }

            // [追加]
            // LbxViewSettings と媒体名の同期。SelectedMedia に値が入っている間は維持する通知を流し続ける。
            object viewSettingsObj = navigationContext.Parameters["LbxViewSettings"];
            // This step runs whether or not the block above matched, so the media indicator can be
            // bound even when the handler parameters are absent.
            if (viewSettingsObj is LbxViewSettings viewSettings)
            {
                // Each navigation adds another subscription to _disposables, and none is removed
                // in OnNavigatedFrom, because IsNavigationTarget returns true and the same
                // instance is reused. Null media is skipped, so the indicator keeps the last
                // non-null name.
                SelectedMedia
                    .Where(x => x != null)
                    .Subscribe(x =>
                    {
                        viewSettings.LabelInfoIndicatorString = x.ToString();
                    })
                    .AddTo(_disposables);
            }
        }

        /// <summary>
        /// インスタンス再使用の可否判定
        /// false で毎回新インスタンスを生成する動作に戻す
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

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
    /// Media status paired with an icon resource key. Only NearEmpty and Empty have an icon; every
    /// other status gives a null key.
    /// </summary>
    public class MediaRemainDetection : LocalizedEnum<MediaStatusType>
    {
        public string MediaStatusIconName { get; }
        public MediaRemainDetection(MediaStatusType statusType) : base(statusType)
        {
            MediaStatusIconName = statusType switch
            {
                MediaStatusType.NearEmpty => "MediaStatusNearEmptyDrawingImage",
                MediaStatusType.Empty => "MediaStatusChangeDrawingImage",
                _ => null
            };
        }
    }
}
