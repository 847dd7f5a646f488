using System.Collections.Generic;
using System.Threading.Tasks;
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Gives the items of the main menu and of the settings menu.
    /// </summary>
    public interface INavigationService
    {
        Task<IReadOnlyList<NavigationItem>> GetNavigationItemsAsync();
        Task<IReadOnlyList<NavigationItem>> GetSettingsNavigationItemsAsync();
    }
}
