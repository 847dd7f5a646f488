namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Deletes the files an install left behind (downloaded or unpacked installers).
    /// </summary>
    public interface IInstallersCleaner
    {
        void RegisterForCleanup(string appName, params string[] files);
    }
}
