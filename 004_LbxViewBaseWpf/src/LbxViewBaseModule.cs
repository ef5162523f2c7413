/*
 * Prism module whose registration and initialization hooks are both empty, so loading it adds
 * nothing.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace LbxViewBase.Wpf;

public class LbxViewBaseModule : IModule
{
    public void OnInitialized(IContainerProvider containerProvider)
    {
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }
}
