/*
 * Stand-in for Prism's Prism.Regions.IRegionManager (the Prism package is not served here).
 * RequestNavigate shows the view registered for navigation under `source` in the named region.
 */
namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionManager RequestNavigate(string regionName, string source);
    }
}
