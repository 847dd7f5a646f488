/*
 * Stand-in for Prism's Prism.Modularity.IModuleCatalog (the Prism package is not served here).
 * The list of modules App.ConfigureModuleCatalog fills.
 */
using System.Collections.Generic;

namespace Prism.Modularity
{
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        IModuleCatalog AddModule(ModuleInfo moduleInfo);
    }
}
