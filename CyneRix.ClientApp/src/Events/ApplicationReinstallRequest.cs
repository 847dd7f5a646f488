namespace CyneRix.ClientApp.Events
{
    using Prism.Events;

    /// <summary>
    /// Asks the library tab to install the named catalog app again, silently or with its UI.
    /// </summary>
    public class ApplicationReinstallRequest : PubSubEvent<ApplicationReinstallRequest>
    {
        public string ApplicationName { get; set; }
        public bool UseSilentInstall { get; set; }
    }
}
