/*
 * Stand-in for Prism's Prism.Modularity.InitializationMode (the Prism package is not served
 * here). WhenAvailable modules are initialized at start-up; OnDemand modules only when requested.
 */
namespace Prism.Modularity
{
    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }
}
