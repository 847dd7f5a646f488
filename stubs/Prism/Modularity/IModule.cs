/*
 * Stand-in for Prism's Prism.Modularity.IModule (the Prism package is not served here).
 * A module adds its own registrations to the container and may run code once it is initialized.
 */
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
