// Stand-in for Prism 8's Prism.DryIoc.PrismApplication (Prism is not served by the package
// registry).
using System.Windows;
using System.Windows.Controls;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.DryIoc
{
    /// <summary>
    /// On start-up (after the Startup event) it makes the container, registers Prism's own
    /// services and then the application's (RegisterTypes), lets the application add region
    /// adapters, and shows the shell from CreateShell as the main window, wired to its view model
    /// and to the application's region manager.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        private IContainerExtension _containerExtension;

        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _containerExtension = new global::DryIoc.Container();
            ContainerLocator.Container = _containerExtension;
            RegisterRequiredTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();
            ConfigureRegionAdapterMappings(Container.Resolve<RegionAdapterMappings>());

            var shell = CreateShell();
            if (shell != null)
            {
                MvvmHelpers.AutowireViewModel(shell);
                RegionManager.SetRegionManager(shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                MainWindow = shell;
                shell.Show();
            }
        }

        private void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.RegisterSingleton<IRegionManager, RegionManager>();
            containerRegistry.RegisterSingleton<RegionAdapterMappings>();
            containerRegistry.RegisterSingleton<IRegionBehaviorFactory, RegionBehaviorFactory>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        /// <summary>
        /// A ContentControl shows its region's active view.
        /// </summary>
        protected virtual void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
            regionAdapterMappings.RegisterMapping(typeof(ContentControl), Container.Resolve<ContentControlRegionAdapter>());
        }
    }
}
