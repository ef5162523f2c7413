/*
 * Hosts the barcode property editor as a modal insert dialog. On open it builds a
 * BarcodeInsertDialogProperty from the passed object handler and numbering settings, creates a
 * preview, and hands navigation parameters to a BarcodePropertyViewModel resolved from the
 * container. Changes to the editor's reactive inputs re-evaluate whether OK is enabled, and
 * protocol or merge-field changes clear the held data. OK only records confirmation and closes.
 * The barcode is inserted, saved and the numbering count written back in OnDialogClosed, after
 * which the subscriptions, the editor and the dialog property are released.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using System.Reactive.Disposables;
using System;
using LbxViewBase.Wpf.Models;
using Prism.Commands;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Linq.Expressions;

namespace PrinoRa.Wpf.ViewModels
{
    public class InsertBarcodeDialogViewModel : BindableBase, IDialogAware
    {
        public string Title => Resource.DlgBrcdBrcd;

        public BarcodePropertyViewModel BarcodeVm
        {
            get => _barcodeVm;
            private set => SetProperty(ref _barcodeVm, value);
        }

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        /// <summary>
        /// The container is kept so that a fresh BarcodePropertyViewModel can be resolved on each
        /// opening; Cancel closes with ButtonResult.Cancel and leaves _confirmed false.
        /// </summary>
        public InsertBarcodeDialogViewModel(
            IContainerProvider container,
            IDirectoryPathService directoryPathService)

        {
            _container = container;
            _directoryPathService = directoryPathService;
            // CanOk is re-queried only when RaiseCanExecuteChanged is called, which the
            // subscriptions set up in OnDialogOpened do.
            OkCommand = new DelegateCommand(OnOk, CanOk);
            CancelCommand = new DelegateCommand(
                () => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            var lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("LbxObjectHandler");
            var numberingProperty = parameters.GetValue<NumberingProperty>("NumberingProperty");

            _dialogProperty = new BarcodeInsertDialogProperty(_directoryPathService, numberingProperty);
            // If no preview can be created the method stops here, leaving BarcodeVm unset and no
            // subscriptions, so the null-conditional calls in OnDialogClosed skip the editor.
            if (!_dialogProperty.CreatePreview(lbxObjectHandler))
            {
                return;
            }
            // Resolved from the container rather than navigated to through a region, so
            // OnNavigatedTo is called by hand below with a context built for BarcodePropertyView.
            BarcodeVm = _container.Resolve<BarcodePropertyViewModel>();
            var parameter = _dialogProperty.BuildNavigationParameters();
            var navigationContext = new NavigationContext(
                null,
                new Uri("BarcodePropertyView", UriKind.Relative),
                parameter);

            foreach (var parameterValue in parameter)
            {
                navigationContext.Parameters.Add(parameterValue.Key, parameterValue.Value);
            }

            BarcodeVm.OnNavigatedTo(navigationContext);
            _dialogProperty.AddTemporaryBarcode();

            // Each watched editor input re-queries CanOk, so OK turns on or off as soon as the
            // data, digit settings, input method or field selections change.
            BarcodeVm.BarcodeData
                .ObserveProperty(x => x.Value)
                .Subscribe(_ => OkCommand.RaiseCanExecuteChanged())
                .AddTo(_subscriptions);

            BarcodeVm.NumberOfDigits
                .Subscribe(_ => OkCommand.RaiseCanExecuteChanged())
                .AddTo(_subscriptions);

            BarcodeVm.IsAutoDigits
                .Subscribe(_ => OkCommand.RaiseCanExecuteChanged())
                .AddTo(_subscriptions);

            BarcodeVm.IsFillZero
                .Subscribe(_ => OkCommand.RaiseCanExecuteChanged())
                .AddTo(_subscriptions);

            BarcodeVm.SelectedInputMethod
                .Subscribe(_ => OkCommand.RaiseCanExecuteChanged())
                .AddTo(_subscriptions);

            BarcodeVm.SelectedDatabaseFieldIndex
                .Subscribe(_ => OkCommand.RaiseCanExecuteChanged())
                .AddTo(_subscriptions);

            BarcodeVm.SelectedMergeFieldIndex
                .Subscribe(_ => OkCommand.RaiseCanExecuteChanged())
                .AddTo(_subscriptions);

            // Forces one evaluation now that everything is loaded, whether or not the
            // subscriptions above fired.
            OkCommand.RaiseCanExecuteChanged();

            // Choosing another protocol discards the data held by the dialog property.
            BarcodeVm.ProtocolName
                .Subscribe(_ => { _dialogProperty?.ClearData(); })
                .AddTo(_subscriptions);

            // Merge-field index 0 also clears the data; any other index leaves it as it is.
            BarcodeVm.SelectedMergeFieldIndex
                .Subscribe(index =>
                {
                    if (index == 0)
                    {
                        _dialogProperty?.ClearData();
                    }
                })
                .AddTo(_subscriptions);
        }

        /// <summary>
        /// Returns false until OnDialogOpened has created the dialog property, then defers to its
        /// validation of the edited data.
        /// </summary>
        private bool CanOk()
        {
            return _dialogProperty?.IsEditedDataValid() ?? false;
        }

        private void OnOk()
        {
            // Only marks the result; insertion happens in OnDialogClosed, so closing by any other
            // route inserts nothing.
            _confirmed = true;
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            // On confirm the order is: insert the edited barcode, save it as the latest settings,
            // then write the numbering count back.
            if (_confirmed)
            {
                _dialogProperty?.InsertEditedBarcode();
                _dialogProperty?.SaveAsLatest();
                _dialogProperty?.WriteBackNumberingCount();
            }

            // Cleanup runs for both OK and Cancel; disposing the subscriptions first stops editor
            // notifications from reaching this view model before the editor is destroyed and the
            // property disposed.
            _subscriptions.Dispose();
            BarcodeVm?.Destroy();
            _dialogProperty?.Dispose();
        }

        public event Action<IDialogResult>? RequestClose;
        private readonly IContainerProvider _container;
        private readonly IDirectoryPathService _directoryPathService;
        private readonly CompositeDisposable _subscriptions = new();
        private BarcodeInsertDialogProperty? _dialogProperty;
        private bool _confirmed;
        private BarcodePropertyViewModel? _barcodeVm;
    }
}
