using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Unpacks installers shipped in archives and extracts portable apps.
    /// </summary>
    public interface IAppsUnpacker
    {
        bool IsInstallerPacked(string filePath);
        UnpackResult UnpackInstaller(string velverenName, string appName, string filePath);
        bool CanUncompress(string velverenName, string filePath);
        void Uncompress(string velverenName, string appName, string filepath, string directory);
    }
}
