using System.Threading;
using System.Threading.Tasks;
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Opens and closes a Windows System Restore point around an install.
    /// </summary>
    public interface IOperationSystemService
    {
        Task CreateRestorePointAsync(CreateRestorePointArgs args, CancellationToken cancellationToken);
        Task CommitRestorePointAsync(CommitRestorePointArgs args, CancellationToken cancellationToken);
    }
}
