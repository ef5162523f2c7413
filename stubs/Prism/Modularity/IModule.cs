// Stand-in for Prism 8's Prism.Modularity.IModule (Prism is not served by the package registry).
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
