using System;
using System.Windows;
using System.Windows.Controls;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive.Disposables;
using System.Reflection;

namespace PrinoRa.Wpf.ViewModels
{
    public class AboutViewModel : BindableBase, IDialogAware, IDestructible
    {
        public ReactiveProperty<string> ProductNameVersion { get; }
        public DelegateCommand EndUserLicenseAgreementCommand { get; }
        public DelegateCommand LicenseCommand { get; }
        public DelegateCommand OKCommand { get; }
        public string CopyrightText { get; }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        public AboutViewModel(IWindowService windowService,IAssemblyInfoService assemblyInfoService) : base()
        {
            // Added to _disposables so Destroy disposes it along with the view model.
            ProductNameVersion = new ReactiveProperty<string>().AddTo(_disposables);
            ProductNameVersion.Value = assemblyInfoService.ProductNameVersion;
            CopyrightText = assemblyInfoService.AssemblyCopyright;
            EndUserLicenseAgreementCommand = new DelegateCommand(
                () =>
                {
                    // A null callback means the answer given in the agreement dialog is not acted
                    // on here, unlike at startup.
                    windowService.ShowEndUserLicenseAgreementDialog(null);
                });
            LicenseCommand = new DelegateCommand(
                () =>
                {
                    windowService.ShowLicenseDialog();
                });
            OKCommand = new DelegateCommand(
                () =>
                {
                    // Raises RequestClose with a null result, which the dialog host handles by
                    // closing the window.
                    RequestClose.Invoke(null);
                });
        }

        public bool CanCloseDialog()
        {
            // The dialog can always be closed, whatever triggers the close.
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        public void Destroy()
        {
            _disposables.Dispose();
        }
    }
}
