namespace CyneRix.UpdaterApp.ViewModels
{
    public enum OperationStatus
    {
        Initialize,
        Downloading,
        Updating
    }
}
