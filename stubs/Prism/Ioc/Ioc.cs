// Stand-in for Prism 8's Prism.Ioc (IContainerRegistry, IContainerProvider, ContainerLocator and
// the registration extensions); Prism is not served by the package registry.
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);

        /// <summary>
        /// A named registration, resolved by Resolve(type, name).
        /// </summary>
        IContainerRegistry Register(Type from, Type to, string name);
    }

    public interface IContainerProvider
    {
        /// <summary>
        /// A type that is not registered but concrete is made with its largest constructor.
        /// </summary>
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        /// <summary>
        /// Called once all registrations are made.
        /// </summary>
        void FinalizeExtension();
    }

    /// <summary>
    /// The application's container, for code that is not given it.
    /// </summary>
    public static class ContainerLocator
    {
        public static IContainerProvider Container { get; internal set; }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) =>
            registry.RegisterInstance(typeof(T), instance);

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) =>
            registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.Register(typeof(TFrom), typeof(TTo));

        /// <summary>
        /// The dialog view is found by its name (the view's type name when none is given).
        /// </summary>
        public static void RegisterDialog<TView>(this IContainerRegistry registry, string name = null) =>
            registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            where TViewModel : IDialogAware
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            registry.RegisterDialog<TView>(name);
        }

        /// <summary>
        /// The window that every dialog is shown in.
        /// </summary>
        public static void RegisterDialogWindow<TWindow>(this IContainerRegistry registry) where TWindow : IDialogWindow =>
            registry.Register(typeof(IDialogWindow), typeof(TWindow));

        /// <summary>
        /// RequestNavigate finds the view by this name (the view's type name when none is given).
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) =>
            registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            registry.RegisterForNavigation<TView>(name);
        }
    }
}
