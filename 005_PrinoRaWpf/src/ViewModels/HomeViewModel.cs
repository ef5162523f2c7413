/*
 * Home window view model. It lists the supported printers, picks a starting one, and lets the user
 * switch between the template tab and the created-labels tab. Selecting a printer saves it as the
 * latest printer, checks that it is available, works out whether transfer is possible and can
 * switch the market, which decides which template view is shown. Event aggregator subscriptions
 * handle file loads, mode changes, saved labels and General option changes. They share one
 * CompositeDisposable, which Dispose releases along with the region contents. RegionManager must
 * be assigned before any navigation command runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using LibEscloud;
using LibLbx;
using PrinoRa.Wpf.Extension;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.Views;

namespace PrinoRa.Wpf.ViewModels;

public class HomeViewModel : BindableBase, IDisposable, IWindowViewModel
{
    public IRegionManager RegionManager { get; set; }
    public DelegateCommand LoadedCommand { get; }
    public DelegateCommand TransferCommand { get; }
    public DelegateCommand ClosedCommand { get; }
    public DelegateCommand ClosingCommand { get; }
    public DelegateCommand ShowTemplateViewCommand { get; }
    public DelegateCommand ShowCreatedLabelViewCommand { get; }
    public ReactiveProperty<bool> IsCreatedLabelsVisible { get; }
    /// <summary>
    /// Starts from the app mode and is later changed only by ChangeMarket. It decides which
    /// template view is shown and whether AddCivTitle has a suffix.
    /// </summary>
    private Market _currentMarket;
    public string AddCivTitle
    {
        get
        {
            return _currentMarket == Market.PT_CIV ? " (" + Resource.HUprBarHCIV + ")" : "";
        }
    }
    public ReactiveProperty<bool> IsSelectablePrinter { get; } = new(initialValue: true);
    public ReactiveProperty<bool> IsTemplateViewSelected { get; } = new(initialValue: true);
    /// <summary>
    /// Uses the last edited label's printer name when it has one, otherwise the latest saved
    /// printer name. Tries an exact name match, then a name ending with it, then the first
    /// installed printer. The list must not be empty, or the index throws.
    /// </summary>
    private PrinterInfoDisplayModel GetInitialPrinter(IApplicationInfoService applicationInfoService)
    {
        var lastEditLabel = applicationInfoService.GetLastEditLabel();

        // Get printer info from last edit label or latest printer info
        var printerName = lastEditLabel != null && !string.IsNullOrEmpty(lastEditLabel.PrinterName) ? lastEditLabel.PrinterName : applicationInfoService.GetLatestPrinterName();

        return InstalledPrinters.FirstOrDefault(p => p.Value.Name == printerName) ??
               InstalledPrinters.FirstOrDefault(p => p.Value.Name.EndsWith(printerName)) ??
               InstalledPrinters[0];
    }

    // Installed printers at current windows.
    public ObservableCollection<PrinterInfoDisplayModel> InstalledPrinters { get; } = [];

    // Selected printer
    public ReactiveProperty<PrinterInfoDisplayModel> SelectedPrinter { get; } = new();

    public ReactiveProperty<bool> IsTransferSupported { get; } = new();

    private readonly CompositeDisposable _disposables = new();

    public HomeViewModel(
        IUpdateAppService updateAppService,
        IWindowService windowService,
        IEventAggregator eventAggregator,
        IPrinterInfoProvider printerInfoProvider,
        IApplicationInfoService applicationInfoService,
        IDirectoryPathService directoryPathService,
        ILogManager logManager,
        OptionModel optionModel,
        IDialogService dialogService,
        IPrinterFactoryService printerFactoryService)
    {
        // Only Civ or HomeOffice is chosen here. The Solution market comes from ChangeMarket once
        // a printer is examined.
        _currentMarket = applicationInfoService.GetMode() == AppMode.Civ ? Market.PT_CIV : Market.PT_HomeOffice;
        // Restore window bounds
        WindowBoundsSettingsUtil.RecoverWindowBounds(applicationInfoService);

        OptionOperator.LoadOptionModel(optionModel, applicationInfoService);

        // With no supported printers it shows the error and stops. An empty path opens a blank
        // main window for the selected printer. A file in the shared template temp directory opens
        // with the selected printer. Any other file opens without a printer argument.
        eventAggregator.GetEvent<PubSubEvent<LoadFileModel>>()
            .Subscribe(loadFile =>
            {
                if (printerInfoProvider.SupportPrinters().Count == 0)
                {
                    windowService.ShowNoPrinterErrorDialog();
                    return;
                }

                // Save current window bounds
                WindowBoundsSettingsUtil.SaveWindowBounds(applicationInfoService);
                // Bounds are saved before hiding so the home window can be restored to the same
                // place.
                windowService.HideHomeWindow();

                if (string.IsNullOrEmpty(loadFile.FilePath))
                {
                    windowService.LaunchMainWindow(SelectedPrinter.Value);
                    return;
                }

                if (directoryPathService.IsFilePathInSharedTempDir(loadFile.FilePath, SharedDirType.Template))
                {
                    windowService.LaunchMainWindowFromLbxFile(SelectedPrinter.Value, loadFile);
                }
                else
                {
                    windowService.LaunchMainWindowFromLbxFile(loadFile);
                }
            })
            .AddTo(_disposables);

        InstalledPrinters.AddRange(printerInfoProvider.SupportPrinters().Select(p => new PrinterInfoDisplayModel(p)));
        // With no supported printers the constructor returns here. The commands, the printer
        // subscription, the other subscriptions and the update check below are then never set up.
        if (InstalledPrinters.Count == 0)
        {
            windowService.ShowNoPrinterErrorDialog();
            return;
        }

        // Assigned before subscribing. ReactiveProperty replays its current value to a new
        // subscriber, so the handler below runs at once for this printer.
        SelectedPrinter.Value = GetInitialPrinter(applicationInfoService);

        SelectedPrinter
            .Subscribe(p =>
            {
                var lastPrinterModelName = applicationInfoService.GetLatestPrinterModelName();

                // Save latest printer info
                var printerInfo = (PrinterInfo)p;
                applicationInfoService.UpdateLatestPrinterInfo(new LatestPrinterInfo
                {
                    Port = printerInfo.Port,
                    Name = printerInfo.Name,
                    Model = printerInfo.Model
                });

                // An unavailable printer shows a dialog and closes all windows. The rest of the
                // handler still runs.
                if (!printerFactoryService.Get(p.Value).IsAvailableNow())
                {
                    windowService.ShowInvalidPrinterSelectedDialog();
                    windowService.CloseAllWindow();
                }
                // Transfer needs printer support and a USB or network port. The same rule filters
                // the list in TransferCommand.
                IsTransferSupported.Value = printerFactoryService.Get(printerInfo).IsAvailableTransfer()
                                            && (PrinterUtil.IdentifyConnectedType(printerInfo.Port) == PrinterUtil.PortName.USB
                                                || PrinterUtil.IdentifyConnectedType(printerInfo.Port) == PrinterUtil.PortName.Network);

                // `&&` binds tighter than `||`. The result is true when moving between the TD/RJ
                // and QL/QL2 families in either direction, or between QL and QL2. For example, a
                // last model classed as QL and a new one classed as TD give true, so the template
                // view reloads even when the market is unchanged.
                var isNeedUpdateSolution = PrinterUtil.IsTDOrRJPrinter(lastPrinterModelName) && PrinterUtil.IsQLOrQL2Printer(printerInfo.Model)
                                            || PrinterUtil.IsQLOrQL2Printer(lastPrinterModelName) && PrinterUtil.IsTDOrRJPrinter(printerInfo.Model)
                                            || PrinterUtil.IsQLPrinter(lastPrinterModelName) && PrinterUtil.IsQL2Printer(printerInfo.Model)
                                            || (PrinterUtil.IsQL2Printer(lastPrinterModelName) && PrinterUtil.IsQLPrinter(printerInfo.Model));

                ChangeMarket(printerInfo.Model, isNeedUpdateSolution);
                logManager.SendPrinterFirmwareLog();
            })
            .AddTo(_disposables);

        eventAggregator.GetEvent<PubSubEvent<AppMode>>()
            .Subscribe(a =>
            {
                // A mode change can turn Civ into HomeOffice or back. Solution printers stay
                // Solution whatever the mode.
                ChangeMarket(SelectedPrinter.Value.Value.Model);
            }).AddTo(_disposables);

        eventAggregator.GetEvent<LastEditLabelSavedEvent>()
            .Subscribe(() =>
            {
                // A saved label can name a different printer. Reselecting it triggers the printer
                // handler above.
                var printer = GetInitialPrinter(applicationInfoService);
                if (SelectedPrinter.Value != printer)
                {
                    SelectedPrinter.Value = printer;
                }

            })
            .AddTo(_disposables);

        TransferCommand = new DelegateCommand(() =>
        {
            // Same availability check as the printer handler, but here it stops before opening the
            // dialog.
            if (!printerFactoryService.Get(SelectedPrinter.Value).IsAvailableNow())
            {
                windowService.ShowInvalidPrinterSelectedDialog();
                windowService.CloseAllWindow();
                return;
            }

            var availableTransferPrinters = InstalledPrinters
                .Where(p => printerFactoryService.Get(p).IsAvailableTransfer()
                            && (PrinterUtil.IdentifyConnectedType(p.Value.Port) ==
                                PrinterUtil.PortName.USB ||
                                PrinterUtil.IdentifyConnectedType(p.Value.Port) ==
                                PrinterUtil.PortName.Network))
                .ToList();

            // Open transfer dialog
            var parameters = new DialogParameters
            {
                {"availableTransferPrinters",availableTransferPrinters},
                {"SelectedPrinter", SelectedPrinter.Value}
            };

            // The dialog gets the filtered transfer printers and the current selection. No result
            // callback is used.
            dialogService.ShowDialog(nameof(TransferView), parameters, null);
        });

        LoadedCommand = new DelegateCommand(() =>
        {
            // The command is assigned further down, but this lambda only runs at load time, after
            // construction.
            ShowTemplateViewCommand.Execute();
        });

        ClosedCommand = new DelegateCommand(() =>
        {
            // Saves the selected printer before Dispose clears the regions and subscriptions.
            applicationInfoService.UpdateLatestPrinterInfo(SelectedPrinter.Value.Value.ExportToSerializable());
            Dispose();
        });

        ClosingCommand = new DelegateCommand(() => { WindowBoundsSettingsUtil.SaveWindowBounds(applicationInfoService); });

        ShowTemplateViewCommand = new DelegateCommand(() =>
        {
            IsSelectablePrinter.Value = true;

            // Solution and Civ have their own template views. HomeOffice uses the default one.
            var templateView = _currentMarket switch
            {
                Market.PT_CIV => nameof(TemplateViewCIV),
                Market.Solution => nameof(TemplateViewSolution),
                _ => nameof(TemplateView)
            };

            RegionManager.RequestNavigate("ContentRegion_TabsView", templateView);
        });

        ShowCreatedLabelViewCommand = new DelegateCommand(() =>
        {
            // Printer selection is locked while the created-labels tab is shown and unlocked by
            // the template command.
            IsSelectablePrinter.Value = false;
            RegionManager.RequestNavigate("ContentRegion_TabsView", nameof(CreatedLabelView));
        });

        // Starts from the saved options and follows later General updates. Turning the option off
        // forces the template tab back and marks it selected.
        IsCreatedLabelsVisible = new ReactiveProperty<bool>(optionModel.OptionData.General.IsSaveCreatedLabels);
        eventAggregator.GetEvent<PubSubEvent<General>>()
                       .Subscribe(general =>
                       {
                           IsCreatedLabelsVisible.Value = general.IsSaveCreatedLabels;
                           if (!IsCreatedLabelsVisible.Value)
                           {
                               ShowTemplateViewCommand.Execute();
                               IsTemplateViewSelected.Value = true;
                           }
                       })
                       .AddTo(_disposables);

        // Runs only when update checking is enabled, marked as a startup check.
        if (optionModel.OptionData.General.IsUpdateChecked)
            updateAppService.CheckAndInstallIfRequired(fromStartup: true);

        // Solution-mode printers always map to Solution. Otherwise the market follows the app
        // mode. Navigation happens only when the market changes or isNeedUpdateSolution is set.
        void ChangeMarket(string modelName, bool isNeedUpdateSolution = false)
        {
            var isSolutionMode = PrinterUtil.IsSolutionModePrinter(modelName);
            var market = isSolutionMode
                        ? Market.Solution
                        : applicationInfoService.GetMode() == AppMode.Civ ? Market.PT_CIV : Market.PT_HomeOffice;

            if (_currentMarket != market || isNeedUpdateSolution)
            {
                _currentMarket = market;
                // The null-conditional call matters: the first replayed printer value calls this
                // before ShowTemplateViewCommand has been assigned.
                ShowTemplateViewCommand?.Execute();
            }
        }
    }

    #region IDisposable

    private bool _disposedValue;

    /// <summary>
    /// The flag makes a second call a no-op. Regions are emptied and subscriptions disposed only
    /// when called with disposing true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                // Dispose regions
                foreach (var region in RegionManager.Regions)
                {
                    region.RemoveAll();
                }

                _disposables.Dispose();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // Dispose has already done the cleanup, so finalization is skipped.
        GC.SuppressFinalize(this);
    }

    #endregion
}
