/*
 * Stand-in for Prism's Prism.Modularity.ModuleCatalog (the Prism package is not served here).
 * Keeps the added modules in order.
 */
using System.Collections.Generic;

namespace Prism.Modularity
{
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => modules;

        public IModuleCatalog AddModule(ModuleInfo moduleInfo)
        {
            modules.Add(moduleInfo);
            return this;
        }
    }
}
