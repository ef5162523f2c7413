// Stand-in for DryIoc's Container as Prism 8's Prism.DryIoc uses it (neither is served by the
// package registry). It hands on to Microsoft.Extensions.DependencyInjection: registrations go into
// a ServiceCollection, resolution goes through the ServiceProvider built from it.
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace DryIoc
{
    /// <summary>
    /// Services made by the container get their constructor arguments from the container as
    /// well, so a concrete type needs no registration (as with DryIoc). The provider is built on
    /// first resolution and built again when registrations were added since, so it can resolve
    /// while types are still being registered.
    /// </summary>
    public class Container : IContainerExtension
    {
        private readonly object _lock = new();
        private ServiceProvider _provider;
        private int _builtCount;

        /// <summary>
        /// The registrations; services can also be added here directly (AddHttpClient and the
        /// like) while types are being registered.
        /// </summary>
        public IServiceCollection Services { get; } = new ServiceCollection();

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Services.AddSingleton(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Services.AddSingleton(from, _ => Construct(to));
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Services.AddTransient(from, _ => Construct(to));
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Services.AddKeyedTransient(from, name, (_, _) => Construct(to));
            return this;
        }

        public object Resolve(Type type) => Provider.GetService(type) ?? Construct(type);

        public object Resolve(Type type, string name) => Provider.GetRequiredKeyedService(type, name);

        public void FinalizeExtension() => _ = Provider;

        private ServiceProvider Provider
        {
            get
            {
                lock (_lock)
                {
                    if (_provider == null || _builtCount != Services.Count)
                    {
                        _builtCount = Services.Count;
                        _provider = Services.BuildServiceProvider();
                    }
                    return _provider;
                }
            }
        }

        private object Construct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidOperationException($"{type} is not registered.");
            }
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
