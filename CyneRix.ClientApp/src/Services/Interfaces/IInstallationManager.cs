using System.Threading;
using System.Threading.Tasks;
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Downloads and runs installers, installs portable apps and runs uninstallers.
    /// </summary>
    public interface IInstallationManager
    {
        Task<string?> GetInstallerAsync(InstallCommandArgs installArgs);
        Task InstallApplicationAsync(InstallCommandArgs args);
        Task InstallPortableApplicationAsync(InstallPortableCommandArgs args);
        Task UninstallApplicationAsync(UninstallCommandArgs args, CancellationToken cancellationToken);
    }
}
