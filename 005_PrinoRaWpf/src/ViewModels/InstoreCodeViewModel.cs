/*
 * Drives the custom barcode dialog around an InstoreCodeProperty built on open from the passed
 * object handler and the code-info and application-info services. The format list, setting items,
 * selected format and create-enabled flag are taken from, or two-way bound to, that property,
 * which also restores saved settings from the registry before the view is refreshed. Create
 * persists and writes out the custom command, shows a success dialog and clears the edited flag,
 * so CanCloseDialog lets the dialog close without asking. Closing any other way while edited asks
 * the user to confirm. A settings command opens OptionView on the same property, flagged for
 * in-store code setting.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Views;
using System.Reactive.Disposables;
using Color = System.Windows.Media.Color;
using System.Collections.ObjectModel;
using LbxViewBase.Wpf.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Windows.Media;
using Prism.Regions;
using System.Linq.Expressions;

namespace PrinoRa.Wpf.ViewModels
{
    public class InstoreCodeViewModel : BindableBase, IDialogAware
    {
        public string Title => Resource.DlgCustomBarcodeTitle;

        /// <summary>
        /// Both collections are replaced wholesale in OnDialogOpened without change notification;
        /// the view picks up the new instances through the RaisePropertyChanged(null) call at the
        /// end of that method.
        /// </summary>
        public ObservableCollection<FormatDetail> FormatList { get; set; } = new ObservableCollection<FormatDetail>() { };
        public ObservableCollection<InstoreCodeInfo> InstoreCodeSettingItems { get; set; } = new ObservableCollection<InstoreCodeInfo>() { }; 

        public DelegateCommand InstoreCodeSettingCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public DelegateCommand CreateCommand { get; }

        public ReactiveProperty<FormatDetail> SelectedFormat { get; set; }

        public ReactiveProperty<bool> IsCreateEnable { get; set; }

        public InstoreCodeViewModel(
            IWindowService windowService,
            IDialogService dialogService,
            IInstoreCodeInfoService instoreCodeInfoService,
            ILbxFactoryService lbxFactoryService,
            IApplicationInfoService applicationInfoService,
            OptionModel optionModel)
        {

            _lbxFactoryService = lbxFactoryService;
            _dialogService = dialogService;
            _windowService = windowService;
            _instoreCodeInfoService = instoreCodeInfoService;
            _applicationInfoService = applicationInfoService;
            _optionModel = optionModel;

            // Passes the same handler and property instances, so OptionView receives the very
            // object this dialog binds to, plus the isInstoreCodeSetting flag set to true.
            InstoreCodeSettingCommand = new DelegateCommand(() =>
            {
                var dialogParameters = new DialogParameters
                {
                    { "LbxObjectHandler", _lbxObjectHandler},
                    { "InstoreCodeProperty", _instoreCodeProperty},
                    { "isInstoreCodeSetting", true},
                };

                _dialogService.ShowDialog(nameof(OptionView), dialogParameters, null);
            });
             
            CancelCommand = new DelegateCommand(() =>
            {
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            });

            CreateCommand = new DelegateCommand(() =>
            {
                // レジストリの永続化とファイル出力
                _instoreCodeProperty.CreateCustomCommand();
                // 永続化とファイル出力の成功ダイアログの表示
                _windowService.ShowCreateCustomCommandSuccessDialog();
                // フォーマットの選択がキャンセル可能になり、ダイアログが閉じた時に警告ダイアログを表示しない
                _instoreCodeProperty.IsEdited = false;
                _lbxObjectHandler.SelectedObjects.AddRange(Array.Empty<LibLbx.IPtObj>());
                // Closes with a null result; CanCloseDialog lets it through because IsEdited was
                // cleared just above, and clearing it after this call would bring up the cancel
                // question.
                RequestClose.Invoke(null);
            });
        }

        public bool CanCloseDialog()
        {
            // 編集済の場合は警告ダイアログを表示する
            if (_instoreCodeProperty.IsEdited)
            {
                // Returns true only when the user answers OK; any other answer keeps the dialog
                // open.
                return _windowService.ShowSimpleQuestionDialog(Resource.DlgCustomBarcodeCancelMessage) == ButtonResult.OK;    
            }

            return true;

        }

        /// <summary>
        /// Releases the two synchronized reactive properties created in OnDialogOpened.
        /// </summary>
        public void OnDialogClosed()
        {
            _disposables.Dispose();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Format ComboBoxのためのデータを取得する
            _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("lbxObjectHandler");
            // A new property object is created for each opening; the commands and CanCloseDialog
            // dereference it, so they depend on OnDialogOpened having run.
            _instoreCodeProperty = new InstoreCodeProperty(_lbxObjectHandler, _instoreCodeInfoService, _applicationInfoService);
            // FormatDataの初期値のセットと、選択されたフォーマットを取得する
            FormatList = _instoreCodeProperty.FormatList;
            // InstoreCodeの初期値のセットと、設定中のカスタムバーコードを取得する 
            InstoreCodeSettingItems = _instoreCodeProperty.InstoreCodeSettingItems;

            // Two-way sync in default mode: changes from the view are written into the property,
            // and property changes flow back to the view.
            SelectedFormat = _instoreCodeProperty
                .ToReactivePropertyAsSynchronized(x => x.SelectedFormat, ReactivePropertyMode.Default)
                .AddTo(_disposables);

            // Both bindings exist before settings are restored from the registry, so values
            // restored into the property reach SelectedFormat and IsCreateEnable.
            IsCreateEnable = _instoreCodeProperty
                .ToReactivePropertyAsSynchronized(x => x.IsCreateEnable, ReactivePropertyMode.Default)
                .AddTo(_disposables);

            // レジストリから値を読み取る
            _instoreCodeProperty.RestoreInstorecodeSettings();

            // ViewのBindingObjectの更新
            RaisePropertyChanged(null);
        }

        public event Action<IDialogResult> RequestClose;

        private readonly IInstoreCodeInfoService _instoreCodeInfoService;
        private readonly ILbxFactoryService _lbxFactoryService;
        private readonly IDialogService _dialogService;
        private readonly IWindowService _windowService;
        private readonly IApplicationInfoService _applicationInfoService;
        private readonly OptionModel _optionModel;
        /// <summary>
        /// Null until OnDialogOpened runs.
        /// </summary>
        private InstoreCodeProperty _instoreCodeProperty;
        private ILbxObjectHandler _lbxObjectHandler;

        private readonly CompositeDisposable _disposables = new();
    }
}
