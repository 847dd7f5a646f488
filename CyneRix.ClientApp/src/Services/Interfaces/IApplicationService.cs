using System.Threading.Tasks;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Fetches the app catalog.
    /// </summary>
    public interface IApplicationService
    {
        Task<ApplicationMetadata> GetApplicationMetadataAsync(string secret);
    }
}
