using System.Threading.Tasks;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Saves an app catalog to a file and reads one back.
    /// </summary>
    public interface IAppCatalogTransferService
    {
        Task ExportAsync(string filePath, AppCatalogInfo content);
        Task<AppCatalogInfo> ImportAsync(string filePath);
    }
}
