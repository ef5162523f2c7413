// Stand-in for Prism 8's Prism.Mvvm.ViewModelLocator and ViewModelLocationProvider (Prism is not
// served by the package registry).
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    /// <summary>
    /// AutoWireViewModel="True" on a view sets its DataContext to its view model, made by the
    /// container.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator),
                new PropertyMetadata(null, AutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool?)e.NewValue != true || DesignerProperties.GetIsInDesignMode(d) || d is not FrameworkElement view)
            {
                return;
            }
            // A view with no view model by mapping or by name keeps its DataContext.
            var viewModelType = ViewModelLocationProvider.GetViewModelType(view.GetType());
            if (viewModelType != null)
            {
                view.DataContext = ContainerLocator.Container.Resolve(viewModelType);
            }
        }
    }

    /// <summary>
    /// Finds a view's view model type: a registered mapping first, else by name, where
    /// "A.Views.XView" has "A.ViewModels.XViewModel" in the same assembly (a view name not
    /// ending in "View" gets "ViewModel" appended).
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> Mappings = new();

        public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (Mappings)
            {
                Mappings[viewTypeName] = viewModelType;
            }
        }

        internal static Type GetViewModelType(Type viewType)
        {
            lock (Mappings)
            {
                if (Mappings.TryGetValue(viewType.ToString(), out var mapped))
                {
                    return mapped;
                }
            }
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(viewName + suffix);
        }
    }
}
