using Prism.Events;

namespace CyneRix.ClientApp.Localization
{
    /// <summary>
    /// Notifies listeners about a change in the configured
    /// language.
    /// </summary>
    public class LocalizationChanged : PubSubEvent<LocalizationChanged> { }
}
