namespace CyneRix.ClientApp.Events
{
    using Prism.Events;

    /// <summary>
    /// The apps of an imported catalog template have all been processed.
    /// </summary>
    public class ImportCompleted : PubSubEvent<ImportCompleted> { }
}
