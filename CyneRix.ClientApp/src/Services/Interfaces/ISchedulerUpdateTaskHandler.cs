/*
 * Declares an asynchronous update operation for scheduler work, with no result value.
 */
using System.Threading.Tasks;

namespace CyneRix.ClientApp.Services.Interfaces
{
    public interface ISchedulerUpdateTaskHandler
    {
        Task UpdateAsync();
    }
}
