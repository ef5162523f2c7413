/*
 * Drives a mode selection window. The initial mode is the saved mode, or a printer-based initial
 * mode when the saved one is None. OK stores the mode, records the app version and closes the
 * window. Closing the window without OK shuts the whole application down, which a flag set only by
 * OK prevents. Destroy disposes the mode property.
 */
using System.Reactive.Disposables;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class ModeSelectViewModel : BindableBase
{
    private readonly CompositeDisposable _disposables = new();
    private bool _setMode;

    public ReactiveProperty<AppMode> Mode { get; set; }
    public DelegateCommand OKCommand { get; }
    public DelegateCommand ClosedCommand { get; }

    public ModeSelectViewModel(
        IWindowService windowService,
        IApplicationInfoService applicationInfoService,
        IInstallationInfoService installationInfoService,
        IPrinterInfoProvider printerInfoProvider)
    {
        // A saved mode of None means no mode has been chosen, so the start value comes from
        // PrinterUtil using the printer name returned by GetLatestPrinterName.
        Mode = new ReactiveProperty<AppMode>(
            applicationInfoService.GetMode() == AppMode.None
                ? PrinterUtil.GetInitialMode(printerInfoProvider, applicationInfoService.GetLatestPrinterName())
                : applicationInfoService.GetMode()
        ).AddTo(_disposables);

        OKCommand = new DelegateCommand(() =>
        {
            // The flag is set before the window closes, so that ClosedCommand, when it runs on
            // close, sees that a mode was chosen and does not shut down.
            _setMode = true;
            applicationInfoService.SetMode(Mode.Value);
            installationInfoService.UpdateModeSelectedAppVersion();
            windowService.CloseCurrentWindow();
        });
        ClosedCommand = new DelegateCommand(() =>
        {
            if (!_setMode)
            {
                System.Windows.Application.Current.Shutdown();
            }
        });
    }

    public void Destroy()
    {
        _disposables.Dispose();
    }
}
