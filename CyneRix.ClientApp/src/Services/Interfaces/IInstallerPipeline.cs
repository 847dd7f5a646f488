using System.Threading.Tasks;
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Queues installs: downloads run in parallel, installers one at a time.
    /// </summary>
    public interface IInstallerPipeline
    {
        void Enqueue(InstallCommandArgs args);
        Task EnqueueAsync(params InstallCommandArgs[] args);
    }
}
