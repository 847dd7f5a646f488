/*
 * Stand-in for Prism's Prism.Ioc.IContainerRegistryExtensions from Prism.Wpf (the Prism package
 * is not served here). RegisterForNavigation registers a view type under a name, which
 * IRegionManager.RequestNavigate later resolves.
 */
using System;
using Unity;

namespace Prism.Ioc
{
    public static class IContainerRegistryExtensions
    {
        public static void RegisterForNavigation(this IContainerRegistry containerRegistry, Type type, string name)
        {
            containerRegistry.GetContainer().RegisterType(typeof(object), type, name);
        }
    }
}
