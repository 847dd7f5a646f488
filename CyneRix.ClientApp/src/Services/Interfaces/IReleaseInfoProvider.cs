using System.Threading.Tasks;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Reads the release information of this program (latest versions and their download URLs).
    /// </summary>
    public interface IReleaseInfoProvider
    {
        Task<ReleaseInfo> GetReleaseInfoAsync(string url);
    }
}
