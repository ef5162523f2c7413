// Stand-in for Prism 8's Prism.Services.Dialogs.IDialogService and DialogService (Prism is not
// served by the package registry).
using System.ComponentModel;
using System.Windows;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        /// <summary>
        /// Shows the dialog view registered under the name, modally, and calls back with its
        /// result once it has closed.
        /// </summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name, IDialogParameters parameters) =>
            dialogService.ShowDialog(name, parameters, null);
    }

    /// <summary>
    /// Puts the registered view, with its view model as DataContext, into a new registered
    /// IDialogWindow owned by the active window. The view model's RequestClose closes the window
    /// (CanCloseDialog can refuse); one that comes before the window has loaded closes it once
    /// loaded. On close the view model gets OnDialogClosed, view and view model are destroyed if
    /// IDestructible, and the callback gets the result (None when the window was closed without one).
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _container;

        public DialogService(IContainerProvider container)
        {
            _container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            parameters ??= new DialogParameters();
            var window = _container.Resolve<IDialogWindow>();
            var content = (FrameworkElement)_container.Resolve(typeof(object), name);
            MvvmHelpers.AutowireViewModel(content);
            var viewModel = (IDialogAware)content.DataContext;

            bool isLoaded = false, closeWhenLoaded = false;
            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                if (isLoaded) window.Close();
                else closeWhenLoaded = true;
            };
            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                window.Loaded -= loaded;
                isLoaded = true;
                if (closeWhenLoaded) window.Close();
            };
            CancelEventHandler closing = (sender, e) =>
            {
                if (!viewModel.CanCloseDialog())
                {
                    e.Cancel = true;
                }
            };
            EventHandler closed = null;
            closed = (sender, e) =>
            {
                window.Closed -= closed;
                window.Closing -= closing;
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                MvvmHelpers.ViewAndViewModelAction<IDestructible>(content, d => d.Destroy());
                window.Result ??= new DialogResult();
                callback?.Invoke(window.Result);
                window.DataContext = null;
                window.Content = null;
            };
            window.Loaded += loaded;
            viewModel.RequestClose += requestClose;
            window.Closing += closing;
            window.Closed += closed;

            window.Content = content;
            window.DataContext = viewModel;
            window.Owner ??= Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            viewModel.OnDialogOpened(parameters);
            window.ShowDialog();
        }
    }
}
