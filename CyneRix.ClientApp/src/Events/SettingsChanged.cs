namespace CyneRix.ClientApp.Events
{
    using Prism.Events;

    /// <summary>
    /// Settings have been saved; listeners read what they need from the settings manager again.
    /// </summary>
    public class SettingsChanged : PubSubEvent<SettingsChanged> { }
}
