namespace CyneRix.ClientApp.Events
{
    using System.Collections.Generic;
    using Prism.Events;

    /// <summary>
    /// Apps have been uninstalled; carries their names.
    /// </summary>
    public class ApplicationRemoved : PubSubEvent<ApplicationRemoved>
    {
        public List<string> RemovedApps { get; set; }
    }
}
