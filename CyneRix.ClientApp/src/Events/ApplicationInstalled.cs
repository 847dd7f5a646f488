namespace CyneRix.ClientApp.Events
{
    using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
    using Prism.Events;

    /// <summary>
    /// A library app has been installed and found in the registry; the payload is its row.
    /// </summary>
    public class ApplicationInstalled : PubSubEvent<LibraryApplicationViewModel> { }
}
