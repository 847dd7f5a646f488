/*
 * Stand-in for Prism's Prism.Ioc.IContainerProvider (the Prism package is not served here).
 * The resolving side of the container: PrismApplication.Container, the region manager and the
 * view-model locator resolve types through it.
 */
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }
}
