/*
 * Starts the WPF application on Prism with a DryIoc container. It registers services, dialogs and
 * navigation views, keeps one running instance through a named mutex, and shows a localized splash
 * screen as the shell. Startup first checks the install path and the mutex, and a second instance
 * forwards its command-line arguments to an earlier instance's window and quits. The splash's
 * background task initializes the label library and starts preview data work. After a fixed delay
 * it hands control to the UI thread, which runs the license and mode checks and then opens the
 * home view, label files or an editor window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LibEscloud;
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Resources.Adapter;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;
using PrinoRa.Wpf.Views;
using LbxViewBase.Wpf.Interface;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Views;
using BfLogger;
using BfPlatformLib;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Regions;
using Newtonsoft.Json;
using UpdateServerClientLibrary;

namespace PrinoRa.Wpf
{
    /// <summary>
    ///  App.xaml の相互作用ロジック
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Named, so every process of the app opens the same mutex. It starts unowned and is taken
        /// by the first successful WaitOne in IsMultipleStartUp, and the owning instance keeps it
        /// until MutexRelease.
        /// </summary>
        private Mutex _startupMutex = new Mutex(false, "Acme P-touch Editor 6");

        /// <summary>
        /// Set in ShowInitialView once the startup checks pass. It stays null before that, and when
        /// startup stops at the license or no-printer step.
        /// </summary>
        public static HomeView HomeView = null;
        /// <summary>
        /// Tries to take the mutex without waiting: false means this process now owns it, and true
        /// means another process holds it. Each read tries again, so it is read once, in
        /// PrismApplication_Startup.
        /// </summary>
        private bool IsMultipleStartUp => !_startupMutex.WaitOne(0, false);
        /// <summary>
        /// Filled with the assembly's AppNameVersion to form the User-Agent of the cloud service
        /// client.
        /// </summary>
        private const string UserAgentFormat = "os/windows appName/{0}";

        /// <summary>
        /// The culture is set on the resource class before the splash is built, so the splash's
        /// strings come from the chosen UI language. The splash is returned as the shell at once,
        /// while the slow start-up runs on a thread-pool thread.
        /// </summary>
        protected override Window CreateShell()
        {
            var applicationInfoService = Container.Resolve<IApplicationInfoService>();
            var cultureName = applicationInfoService.GetUILanguage();
            var cultureInfo = new CultureInfo(cultureName);
            PrinoRa.Wpf.Properties.Resx.Resource.Culture = cultureInfo;
            var splashScreen = new SplashScreenView();

            Task.Run(
                () =>
                {
                    string productNameVersion = Container.Resolve<IAssemblyInfoService>().AppNameVersionOS;
                    var libLbxAppNameVersionOS = productNameVersion;
                    var libLbxFontDirectory = Path.Combine(
                        AppDomain.CurrentDomain.BaseDirectory,
                        "Fonts");
                    // Passes the numeric Windows culture id of the UI language, and the Fonts
                    // folder beside the executable as the font directory.
                    LibLbx.LibLbx.Initialize(cultureInfo.LCID, libLbxAppNameVersionOS, libLbxFontDirectory);

                    // Makes the legacy Windows code pages available to Encoding.GetEncoding; .NET
                    // otherwise offers only a few Unicode and ASCII encodings.
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                    // Starts the frame and clipart preview work. The returned task is not awaited,
                    // so the steps below don't wait for it to finish.
                    HeavyProcessAsync();
                    Container.Resolve<ILogManager>().SendPrinterFirmwareLog();
                    // Blocks this background thread for three seconds, so the splash stays up at
                    // least that long after the steps above.
                    Task.Delay(3000).Wait();
                    // Invoke runs the block on the UI thread and blocks until it returns. The
                    // splash is hidden first so that dialogs from ShowInitialView (license, mode
                    // select) aren't covered. It is closed only after ShowInitialView, which on
                    // the paths that reach HomeView has already made it the MainWindow.
                    Dispatcher.Invoke(
                        () =>
                        {
                            splashScreen.Hide();
                            ShowInitialView();
                            splashScreen.Close();
                        });
                });

            return splashScreen;
        }

        /// <summary>
        /// Builds one PartPreviewRepository and runs its frame and clipart data creation in
        /// parallel on the thread pool. The task completes when both do, and faults if either
        /// faults.
        /// </summary>
        private async Task HeavyProcessAsync()
        {
            var heavyProcessTasks = new List<Task>();

            var directoryPathService = Container.Resolve<IDirectoryPathService>();
            var lbxFactoryService = Container.Resolve<ILbxFactoryService>();
            var partPreviewRepository = new PartPreviewRepository(directoryPathService, lbxFactoryService);

            heavyProcessTasks.Add(
                Task.Run(() => partPreviewRepository.CreateFrameDataAsync()));
            heavyProcessTasks.Add(
                Task.Run(() => partPreviewRepository.CreateClipartDataAsync()));

            // ConfigureAwait(false) keeps the continuation off any captured synchronization
            // context.
            await Task.WhenAll(heavyProcessTasks).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// The base call keeps Prism's default adapters. The added mapping makes regions hosted in
        /// a TabControl use TabControlNavigationAdapter, which is resolved from the container so
        /// its dependencies are injected.
        /// </summary>
        protected override void ConfigureRegionAdapterMappings(
            RegionAdapterMappings regionAdapterMappings)
        {
            base.ConfigureRegionAdapterMappings(regionAdapterMappings);
            regionAdapterMappings.RegisterMapping(
                typeof(TabControl),
                Container.Resolve<TabControlNavigationAdapter>());
        }

        /// <summary>
        /// Runs at startup. An invalid executing path ends the app at once; Shutdown doesn't stop
        /// this method, so the return is needed.
        /// </summary>
        private void PrismApplication_Startup(object sender, StartupEventArgs e)
        {
            if (InstallPathUtil.IsExecutingPathInvalid(new AssemblyInfoService()))
            {
                Shutdown();
                return;
            }
            // Runs when another process owns the mutex: this process hands its arguments to the
            // running instance instead of opening windows of its own.
            if (IsMultipleStartUp)
            {
                // Instances are found by the executing assembly's name, and the earliest-started
                // one that isn't this process receives the arguments. The arguments are joined
                // with "|", so the executable path plus one file becomes "exe|file".
                var processes = Process.GetProcessesByName(Assembly.GetExecutingAssembly().GetName().Name);
                var args = Environment.GetCommandLineArgs();
                var argString = string.Join("|", args);
                var processMainWindowHandle = processes
                    .OrderBy(p => p.StartTime)
                    .First(p => p.Id != Environment.ProcessId)
                    .MainWindowHandle;
                WindowUtil.SendFilePath(processMainWindowHandle, argString);

                // This process never owned the mutex, so it is closed and cleared here. With the
                // field null, MutexRelease on exit skips ReleaseMutex, which throws when the
                // caller doesn't own the mutex.
                _startupMutex.Close();
                _startupMutex = null;
                Shutdown();
            }
        }

        /// <summary>
        /// Releasing on exit lets a later start take the mutex.
        /// </summary>
        private void PrismApplication_Exit(object sender, ExitEventArgs e)
        {
            MutexRelease();
        }

        /// <summary>
        /// Public so other code can free the mutex before exit. Clearing the field makes any
        /// further call a no-op.
        /// </summary>
        public void MutexRelease()
        {
            if (_startupMutex != null)
            {
                _startupMutex.ReleaseMutex();
                _startupMutex.Close();
                _startupMutex = null;
            }
        }

        /// <summary>
        /// Chooses the first visible window after the splash. The order is: license agreement, app
        /// mode, then label files from the command line, the editor if the startup option asks for
        /// it, and otherwise the home view. It returns without opening any window when the license
        /// is refused or no supported printer is found.
        /// </summary>
        private void ShowInitialView()
        {
            var installationInfoService = Container.Resolve<IInstallationInfoService>();

            var optionModel = Container.Resolve<OptionModel>();
            var windowService = Container.Resolve<IWindowService>();
            var regionManager = Container.Resolve<IRegionManager>();
            var dialogService = Container.Resolve<IWindowService>();

            var applicationInfoService = Container.Resolve<IApplicationInfoService>();
            var printerInfoService = Container.Resolve<IPrinterInfoProvider>();

            // Asked again whenever the agreed version differs from the current one. Any answer but
            // agreeing (OK) shuts down.
            if (!installationInfoService.EulaAgreedAppVersionSameWithCurrentAppVersion())
            {
                // Set by the dialog callback and read right after the call, so it reflects the
                // answer when the dialog is shown modally.
                var isRefused = false;
                windowService.ShowEndUserLicenseAgreementDialog(X =>
                {
                    if (X.Result != Prism.Services.Dialogs.ButtonResult.OK)
                    {
                        Shutdown();
                        isRefused = true;
                    }
                });
                // Shutdown doesn't end this method, so the flag stops it from going on to the next
                // steps.
                if (isRefused)
                    return;
            }

            // The mode is set up again when it was chosen under another app version, or when no
            // mode is stored.
            if(!installationInfoService.ModeSelectedAppVersionSameWithCurrentAppVersion() ||
                applicationInfoService.GetMode() == AppMode.None)
            {
                var infos = printerInfoService.SupportPrinters();
                // With no supported printer, only the error dialog is shown and no main window is
                // set.
                if (infos.Count == 0)
                {
                    windowService.ShowNoPrinterErrorDialog();
                    return;
                }

                // Only the first supported printer decides how the mode is set.
                var info = infos.FirstOrDefault();
                var isSolutionModePrinter = PrinterUtil.IsSolutionModePrinter(info.Model);
                // For these printers the mode is picked without asking. A stored mode is kept and
                // written back as is; if none is stored, PrinterUtil derives one from the printer
                // list and the last used printer's name.
                if (isSolutionModePrinter)
                {
                    var mode = applicationInfoService.GetMode();
                    if (mode == AppMode.None)
                    {
                        mode = PrinterUtil.GetInitialMode(printerInfoService, applicationInfoService.GetLatestPrinterName());
                    }
                    applicationInfoService.SetMode(mode);
                }
                else
                {
                    // For other printers the user chooses; ShowDialog blocks until the mode window
                    // closes.
                    ModeSelectView modeSelectView = new ModeSelectView();
                    modeSelectView.ShowDialog();
                }
            }

            // Becomes the application's main window before any branch below runs, whether or not
            // it is then shown.
            HomeView = new HomeView(regionManager, dialogService);
            Current.MainWindow = HomeView;

            // Extensions are compared in lower case, so ".LBX" matches too. The first argument is
            // normally the executable's path and so is skipped.
            var filepaths = Environment.GetCommandLineArgs()
                .Where(x => Path.GetExtension(x).ToLower() == ".lbx" || Path.GetExtension(x).ToLower() == ".lbxs");

            if (filepaths.Any())
            {
                // Opens one editor window per file, and the home view stays hidden.
                foreach (var filepath in filepaths)
                {
                    windowService.LaunchMainWindowFromLbxFile(new LoadFileModel(LoadFileType.Other, filepath));
                }
                return;
            }

            // With the EditLabel startup option, an editor opens for the printer selected in the
            // home view's model, again without showing the home view.
            if (optionModel.OptionData.General.OnStartUp == Model.Enums.GeneralStartUp.EditLabel)
            {
                windowService.LaunchMainWindow(
                    (PrinterInfo)(HomeView.DataContext as ViewModels.HomeViewModel).SelectedPrinter.Value);
                return;
            }
            HomeView.Show();
            return;
        }

        /// <summary>
        /// Services whose state is shared (settings, printers, logs, the window service) are
        /// singletons; the dialogs are found by their view names and shown in DialogWindow; the
        /// navigation views are found by their names in each window's regions.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Created directly because it is registered as a ready instance and also handed to
            // ObjectNameTemplateService below.
            var assemblyInfoService = new AssemblyInfoService();
            containerRegistry.RegisterInstance<IAssemblyInfoService>(assemblyInfoService);
            containerRegistry.RegisterSingleton<IDirectoryPathService, DirectoryPathService>();
            containerRegistry.RegisterSingleton<IApplicationInfoService, ApplicationInfoService>();
            containerRegistry.RegisterSingleton<IInstallationInfoService, InstallationInfoService>();
            containerRegistry.RegisterSingleton<ICultureInfoService, CultureInfoService>();
            containerRegistry.RegisterSingleton<IRegionInfoService, RegionInfoService>();
            containerRegistry.RegisterSingleton<IDispatcherService, DispatcherService>();
            containerRegistry.RegisterSingleton<IWindowService, WindowService>();
            containerRegistry.RegisterSingleton<OptionModel>();

            containerRegistry.RegisterSingleton<IPrinterInfoProvider, PrinterInfoProvider>();
            containerRegistry.RegisterSingleton<IPrinterFactoryService, PrinterFactoryService>();
            containerRegistry.RegisterSingleton<IModelInfoContainerService, ModelInfoContainerService>();
            containerRegistry.RegisterSingleton<IRegisterdPrinterService, RegisterdPrinterService>();
            containerRegistry.RegisterSingleton<ILbxFactoryService, LbxFactoryService>();
            containerRegistry.RegisterSingleton<ILbxsHelperService, LbxsHelperService>();

            containerRegistry.RegisterSingleton<ILogManager, LogManager>();
            containerRegistry.RegisterSingleton<ILoggerService, LoggerService>();
            containerRegistry.RegisterSingleton<IBfPlatformLib, BfPlatformLibrary>();
            containerRegistry.RegisterSingleton<ISystemParameterService, SystemParameterService>();
            containerRegistry.RegisterSingleton<ISystemInfoService, SystemInfoService>();
            containerRegistry.RegisterSingleton<ISoftwareScanService, SoftwareScanService>();

            containerRegistry.RegisterSingleton<IWin32Service, Win32Service>();
            containerRegistry.RegisterSingleton<IClipboardService, ClipboardService>();
            containerRegistry.RegisterSingleton<IKeyboardService, KeyboardService>();
            containerRegistry.RegisterSingleton<IHeavyProcessService, HeavyProcessService>();
            // Each editor window has its own grid and snap state.
            containerRegistry.Register<IOperationDelegate, OperationDelegate>();

            containerRegistry.RegisterSingleton<IPrintService, PrintService>();
            containerRegistry.RegisterSingleton<IPrintSessionStore, PrintSessionStore>();
            containerRegistry.RegisterSingleton<IPrintPreviewGenerator, PrintPreviewGenerator>();
            containerRegistry.RegisterSingleton<ITransferInfoService, TransferInfoService>();
            containerRegistry.RegisterSingleton<ITransferFactoryService, TransferFactoryService>();
            containerRegistry.RegisterSingleton<IAddMediaColorService, AddMediaColorService>();
            containerRegistry.RegisterSingleton<IPendingLabelSettingService, PendingLabelSettingService>();
            // Each editor window has its own database connection.
            containerRegistry.Register<ITableSourceLoader, TableSourceLoader>();
            containerRegistry.RegisterSingleton<IPopupObjectInfoListGenerator, PopupObjectInfoListGenerator>();
            containerRegistry.RegisterInstance<IObjectNameTemplateService>(new ObjectNameTemplateService(assemblyInfoService));
            containerRegistry.RegisterSingleton<IFavoriteObjectService, FavoriteObjectService>();
            containerRegistry.RegisterSingleton<IInstoreCodeInfoService, InstoreCodeInfoService>();

            containerRegistry.RegisterSingleton<IUpdateAppService, UpdateAppService>();
            containerRegistry.RegisterSingleton<ITemplateDataProvider, TemplateDataProvider>();
            containerRegistry.RegisterSingleton<IEscloudDataDownloader, EscloudDataDownloader>();
            containerRegistry.RegisterSingleton<IEscloudDataStorage, EscloudDataStorage>();
            containerRegistry.RegisterSingleton<ITemplateMediaPropertyProvider, TemplateMediaPropertyProvider>();
            containerRegistry.RegisterSingleton<IRequestUriGenerator, RequestUriGenerator>();
            // Runs after the registrations above, so ConfigureHttpClients can resolve what it
            // needs. The registry is cast to DryIoc.Container to reach its Services collection,
            // where AddHttpClient adds the typed clients.
            ConfigureHttpClients(((DryIoc.Container)containerRegistry).Services);

            // Views listed without a view model get theirs through Prism's naming convention;
            // AddMediaView is bound to AddMediaViewViewModel explicitly.
            containerRegistry.RegisterDialogWindow<DialogWindow>();
            containerRegistry.RegisterDialog<DialogView>();
            containerRegistry.RegisterDialog<EndUserLicenseAgreementView>();
            containerRegistry.RegisterDialog<LicenseView>();
            containerRegistry.RegisterDialog<AboutView>();
            containerRegistry.RegisterDialog<ProgressView>();
            containerRegistry.RegisterDialog<PrintProgressView>();
            containerRegistry.RegisterDialog<SoftwareInfoScanView>();
            containerRegistry.RegisterDialog<LbxFilePropertyView>();
            containerRegistry.RegisterDialog<ObjectNameTemplateHelpView>();
            containerRegistry.RegisterDialog<AddMediaView, AddMediaViewViewModel>();
            containerRegistry.RegisterDialog<EditDatabaseView>();
            containerRegistry.RegisterDialog<ImportDatabaseView>();
            containerRegistry.RegisterDialog<MergeFieldView>();
            containerRegistry.RegisterDialog<JoinedFieldView>();
            containerRegistry.RegisterDialog<DatabaseFilterDialogView>();
            containerRegistry.RegisterDialog<ChangeRatioView>();
            containerRegistry.RegisterDialog<UserDefinedInstoreCodeView>();
            containerRegistry.RegisterDialog<InstoreCodeView>();
            containerRegistry.RegisterDialog<BarcodeProtocolView>();
            containerRegistry.RegisterDialog<TextDisplayView>();
            containerRegistry.RegisterDialog<SerializeView>();
            containerRegistry.RegisterDialog<TransferView>();
            containerRegistry.RegisterDialog<PrintSettingView>();
            containerRegistry.RegisterDialog<OptionView>();
            containerRegistry.RegisterDialog<CutlineSettingsView>();
            containerRegistry.RegisterDialog<SetCellSizeView>();
            containerRegistry.RegisterDialog<ExportView>();
            containerRegistry.RegisterDialog<TransferOptionView>();
            containerRegistry.RegisterDialog<InsertBarcodeDialogView>();
            containerRegistry.RegisterDialog<SetAsDefaultView>();
            containerRegistry.RegisterDialog<PasswordInputView>();
            containerRegistry.RegisterDialog<TaxPriceView>();

            containerRegistry.RegisterForNavigation<TemplateView>();
            // These two template views share TemplateViewModel, and each is navigated to by its
            // own view name.
            containerRegistry.RegisterForNavigation<TemplateViewCIV, TemplateViewModel>();
            containerRegistry.RegisterForNavigation<TemplateViewSolution, TemplateViewModel>();
            containerRegistry.RegisterForNavigation<CreatedLabelView>();
            containerRegistry.RegisterForNavigation<LbxView>();
            containerRegistry.RegisterForNavigation<ToolBarView>();
            containerRegistry.RegisterForNavigation<MenuBarView>();
            containerRegistry.RegisterForNavigation<ObjectSettingView>();
            containerRegistry.RegisterForNavigation<LabelSettingView>();
            containerRegistry.RegisterForNavigation<DatabaseView>();
            containerRegistry.RegisterForNavigation<SheetSettingView>();
            containerRegistry.RegisterForNavigation<ObjectListView>();
            containerRegistry.RegisterForNavigation<SelfLaminatingPropertyView>();
            containerRegistry.RegisterForNavigation<CableWrapPropertyView>();
            containerRegistry.RegisterForNavigation<CableFlagPropertyView>();
            containerRegistry.RegisterForNavigation<DiecutFlagPropertyView>();
            containerRegistry.RegisterForNavigation<HeatShrinkTubePropertyView>();
            containerRegistry.RegisterForNavigation<FaceplatePropertyView>();
            containerRegistry.RegisterForNavigation<PatchPanelPropertyView>();
            containerRegistry.RegisterForNavigation<PunchDownBlockPropertyView>();
            containerRegistry.RegisterForNavigation<BreakerBoxPropertyView>();
            containerRegistry.RegisterForNavigation<TerminalBlockPropertyView>();
            containerRegistry.RegisterForNavigation<FramePropertyView>();
            containerRegistry.RegisterForNavigation<ImagePropertyView>();
            containerRegistry.RegisterForNavigation<ClipArtPropertyView>();
            containerRegistry.RegisterForNavigation<ShapePropertyView>();
            containerRegistry.RegisterForNavigation<TablePropertyView>();
            containerRegistry.RegisterForNavigation<CellPropertyView>();
            containerRegistry.RegisterForNavigation<BarcodePropertyView>();
            containerRegistry.RegisterForNavigation<DateTimePropertyView>();
            containerRegistry.RegisterForNavigation<TextPropertyView>();
            containerRegistry.RegisterForNavigation<ArrangeTextPropertyView>();
            containerRegistry.RegisterForNavigation<LayoutPropertyView>();
            containerRegistry.RegisterForNavigation<ExtendedPropertyView>();
            containerRegistry.RegisterForNavigation<UnselectedView>();
        }

        /// <summary>
        /// Adds two typed HttpClients, both sending requests through the system proxy with the
        /// current user's default network credentials. The base addresses are read once here; a
        /// null address leaves that client on its default server.
        /// </summary>
        private void ConfigureHttpClients(IServiceCollection serviceCollection)
        {
            // Resolved while types are still being registered; IAssemblyInfoService was already
            // registered as an instance at the top of RegisterTypes.
            var assemblyService = Container.Resolve<IAssemblyInfoService>();
            // A BaseAddress in a server settings file sends that client to another server (see README).
            var escloudServer = new EscloudServerEnvSettings().BaseAddress;
            var updateServer = new UpdateServerEnvSettings().BaseAddress;

            serviceCollection.AddHttpClient<IEscloudService, EscloudService>(
                    client =>
                    {
                        // ParseAdd checks the header syntax and throws a FormatException if the
                        // formatted value isn't a valid User-Agent.
                        var userAgent = string.Format(UserAgentFormat, assemblyService.AppNameVersion);
                        client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
                    })
                .ConfigurePrimaryHttpMessageHandler(
                    () =>
                    {
                        // This factory runs each time the client factory builds a new primary
                        // handler, so the system proxy is read again at that point, not once at
                        // startup.
                        var proxy = WebRequest.GetSystemWebProxy();
                        proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        var handler = new HttpClientHandler { Proxy = proxy, UseProxy = true };
                        // When a server address is configured, ServerRedirectHandler wraps the
                        // proxy handler with that address; otherwise requests go through the plain
                        // handler.
                        return escloudServer == null ? handler : new ServerRedirectHandler(new Uri(escloudServer), handler);
                    });

            serviceCollection.AddHttpClient<IUpdateServerService, UpdateServerService>(
                    client =>
                    {
                        // A request that takes longer than 30 seconds is cancelled with a
                        // TaskCanceledException.
                        client.Timeout = TimeSpan.FromSeconds(30);
                        // TryAddWithoutValidation stores the value as given, without product-token
                        // parsing, so a bare name with spaces is accepted.
                        client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", assemblyService.AppNameVersion);
                        // UpdateServerService puts the BaseAddress's scheme, host and port in place of its own.
                        if (updateServer != null)
                            client.BaseAddress = new Uri(updateServer);
                    })
                .ConfigurePrimaryHttpMessageHandler(
                    () =>
                    {
                        var proxy = WebRequest.GetSystemWebProxy();
                        proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        return new HttpClientHandler { Proxy = proxy, UseProxy = true };
                    });
        }
    }
}
