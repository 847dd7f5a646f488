/*
 * Prism event whose payload is itself, carrying an app name and optional download progress.
 */
namespace CyneRix.ClientApp.Events
{
    using Prism.Events;

    public class DownloadProgressChanged : PubSubEvent<DownloadProgressChanged>
    {
        public string AppName { get; set; }
        public double? Progress { get; set; }
    }
}
