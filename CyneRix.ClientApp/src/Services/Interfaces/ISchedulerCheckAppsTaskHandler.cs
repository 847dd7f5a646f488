/*
 * Declares an asynchronous scheduler handler whose completion yields a boolean result.
 */
using System.Threading.Tasks;

namespace CyneRix.ClientApp.Services.Interfaces
{
    public interface ISchedulerCheckAppsTaskHandler
    {
        Task<bool> HandleAsync();
    }
}
