// Stand-in for Prism 8's Prism.Common.MvvmHelpers (Prism is not served by the package registry):
// the helpers the region and dialog code share.
using System.Windows;
using Prism.Mvvm;

namespace Prism.Common
{
    internal static class MvvmHelpers
    {
        /// <summary>
        /// A view made by the container that has no DataContext and no AutoWireViewModel setting
        /// gets its view model from the ViewModelLocator.
        /// </summary>
        internal static void AutowireViewModel(object view)
        {
            if (view is FrameworkElement element && element.DataContext == null && ViewModelLocator.GetAutoWireViewModel(element) == null)
            {
                ViewModelLocator.SetAutoWireViewModel(element, true);
            }
        }

        /// <summary>
        /// Runs the action on the view and on its view model, each if it is a T.
        /// </summary>
        internal static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }
            if (view is FrameworkElement element && element.DataContext is T viewModelAsT)
            {
                action(viewModelAsT);
            }
        }
    }
}
