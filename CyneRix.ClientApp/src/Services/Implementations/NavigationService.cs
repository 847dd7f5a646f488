/*
 * Supplies two fixed menus as already-completed tasks: the main sidebar entries and the settings
 * sub-menu entries. Each entry pairs a display text and an icon name with the view type to open.
 * No state is kept, and each call builds a new read-only list, so callers never share or change
 * one copy.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Views;

namespace CyneRix.ClientApp.Services.Implementations;

public class NavigationService : Interfaces.INavigationService
{
    /// <summary>
    /// Returns the six main sidebar entries in the order listed, with Index running from 1 to 6;
    /// the display texts are read from the generated resource class at call time.
    /// </summary>
    public Task<IReadOnlyList<NavigationItem>> GetNavigationItemsAsync()
    {
        // Task.FromResult wraps the list in a completed task, so awaiting callers continue at once
        // and no asynchronous work is done.
        return Task.FromResult<IReadOnlyList<NavigationItem>>(
            new List<NavigationItem>
            {
                new()
                {
                    // View holds a Type rather than an instance, so building the menu creates no
                    // view; Icon is only a name string.
                    Index = 1,
                    DisplayName = Resources.ApplicationsView.ApplicationsView.AppsView_SidebarMenu_Navigation_Item_1,
                    Icon = "AppsIcon",
                    View = typeof(ApplicationView)
                },
                new()
                {
                    Index = 2,
                    DisplayName = Resources.ApplicationsView.ApplicationsView.AppsView_SidebarMenu_Navigation_Item_2,
                    Icon = "StartupIcon",
                    View = typeof(StartupView)
                },
                new()
                {
                    Index = 3,
                    DisplayName = Resources.ApplicationsView.ApplicationsView.AppsView_SidebarMenu_Navigation_Item_3,
                    Icon = "UninstallerIcon",
                    View = typeof(UninstallerView)
                },
                new()
                {
                    Index = 4,
                    DisplayName = Resources.ApplicationsView.ApplicationsView.AppsView_SidebarMenu_Navigation_Item_4,
                    Icon = "SchedulerIcon",
                    View = typeof(SchedulerView)
                },
                new()
                {
                    Index = 5,
                    DisplayName = Resources.ApplicationsView.ApplicationsView.AppsView_SidebarMenu_Navigation_Item_5,
                    Icon = "SettingsIcon",
                    View = typeof(SettingsAggregatorView)
                },
                new()
                {
                    Index = 6,
                    DisplayName = Resources.ApplicationsView.ApplicationsView.AppsView_SidebarMenu_Navigation_Item_6,
                    Icon = "AboutIcon",
                    View = typeof(AboutView)
                }
            }.AsReadOnly());
    }

    /// <summary>
    /// Returns the four settings sub-menu entries; unlike the main menu, these set no Index and use
    /// fixed English text instead of resource lookups, so they read the same under any culture.
    /// </summary>
    public Task<IReadOnlyList<NavigationItem>> GetSettingsNavigationItemsAsync()
    {
        return Task.FromResult<IReadOnlyList<NavigationItem>>(
            new List<NavigationItem>
            {
                new()
                {
                    DisplayName = "Download Options",
                    Icon = "DownloadSettingsIcon",
                    View = typeof(DownloadSettingsView)
                },
                new()
                {
                    DisplayName = "Appearance Options",
                    Icon = "AppearanceSettingsIcon",
                    View = typeof(AppearanceSettingsView)
                },
                new()
                {
                    DisplayName = "Technical Options",
                    Icon = "TechnicalSettingsIcon",
                    View = typeof(TechnicalSettingsView)
                },
                new()
                {
                    DisplayName = "Export and Reset",
                    Icon = "ExportSettingsIcon",
                    View = typeof(ExportSettingsView)
                }
            }.AsReadOnly());
    }
}
