namespace CyneRix.ClientApp.Events
{
    using CyneRix.ClientApp.Models;
    using Prism.Events;

    /// <summary>
    /// Progress of an install or update of the named app, for every row that shows that app.
    /// </summary>
    public class ProgressChanged : PubSubEvent<ProgressChanged>
    {
        public string AppName { get; set; }
        public InstallationStatus Status { get; set; }
        public ProgressArgs ProgressArgs { get; set; }
        public LayoutMode LayoutMode { get; set; }
    }
}
