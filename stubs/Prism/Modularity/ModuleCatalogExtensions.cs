/*
 * Stand-in for Prism's Prism.Modularity.ModuleCatalogExtensions (the Prism package is not served
 * here). AddModule<T> adds module type T with the given initialization mode.
 */
namespace Prism.Modularity
{
    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog, InitializationMode mode = InitializationMode.WhenAvailable)
            where T : IModule
        {
            return catalog.AddModule(new ModuleInfo(typeof(T), mode));
        }
    }
}
