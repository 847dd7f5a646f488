/*
 * Stand-in for Prism's Prism.Ioc.IContainerProviderExtensions (the Prism package is not served
 * here). The generic Resolve<T> that App calls on Container.
 */
namespace Prism.Ioc
{
    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }
}
