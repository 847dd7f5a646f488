/*
 * Stand-in for Prism's Prism.Ioc.PrismIocExtensions from Prism.Unity (the Prism package is not
 * served here). GetContainer hands out the Unity container behind the registry.
 */
using Prism.Unity;
using Unity;

namespace Prism.Ioc
{
    public static class PrismIocExtensions
    {
        public static IUnityContainer GetContainer(this IContainerRegistry containerRegistry)
        {
            return ((UnityContainerExtension)containerRegistry).Instance;
        }
    }
}
