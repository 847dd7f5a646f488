using CyneRix.Core.Models;

namespace CyneRix.Core.Services.Interfaces
{
    public interface IStartupManager
    {
        Task<IEnumerable<StartupObject>> GetStartupObjectsAsync();

        Task<bool> UpdateObjectStateAsync(StartupObject startupObject, StartupStateAction action);
    }
}
