/*
 * The Prism module of the Core library, added to the client's module catalog on demand. The client
 * registers the Core services itself (App.RegisterTypes), so the module adds no registrations and
 * runs nothing when initialized.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace CyneRix.Core;

public class CoreModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
