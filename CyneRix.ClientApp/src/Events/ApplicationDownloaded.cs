namespace CyneRix.ClientApp.Events
{
    using CyneRix.ClientApp.Models;
    using Prism.Events;

    /// <summary>
    /// An app's installer has been downloaded without installing it; carries the file's path.
    /// </summary>
    public class ApplicationDownloaded : PubSubEvent<ApplicationDownloaded>
    {
        public ApplicationViewModelBase App { get; set; }
        public string DownloadedAppPath { get; set; }
    }
}
