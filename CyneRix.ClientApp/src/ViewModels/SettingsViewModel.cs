/*
 * Two records pair display text with a weekday or repeat option, and print only the text.
 * SettingsViewModel backs the older multi-page settings screen: it lists the settings pages and
 * shows the selected one in the "Settings" region.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Models;
using System;
using System.Collections.Generic;

namespace CyneRix.ClientApp.ViewModels;

public record DayWrapper(string DisplayName, DayOfWeek DayOfWeek)
{
    /// <summary>
    /// This replaces the record's default ToString, which would list every property.
    /// </summary>
    public override string ToString() => DisplayName;
}

public record RepeatOptionWrapper(string DisplayName, TaskRepeatOption RepeatOption)
{
    public override string ToString() => DisplayName;
}

/// <summary>
/// Represents the view-model for Settings.
/// </summary>
public class SettingsViewModel : BaseViewModel
{
    private readonly INavigationService navigationService;

    /// <summary>
    /// Gets all settings navigation items.
    /// </summary>
    public IReadOnlyList<NavigationItem> SettingsItems
    {
        get => settingsItems;
        private set => SetProperty(ref settingsItems, value);
    }

    /// <summary>
    /// Gets or sets the selected settings navigation item.
    /// </summary>
    public NavigationItem? SelectedSettingsItem
    {
        get => selectedSettingsItem;
        set => SetProperty(ref selectedSettingsItem, value, () =>
        {
            if (selectedSettingsItem?.View == null) return;
            RegionManager.RequestNavigate("Settings", selectedSettingsItem.View.Name);
        });
    }

    private IReadOnlyList<NavigationItem> settingsItems = new List<NavigationItem>();
    private NavigationItem? selectedSettingsItem;

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
    /// </summary>
    /// <param name="navigationService">The navigation service instance.</param>
    public SettingsViewModel(INavigationService navigationService)
    {
        this.navigationService = navigationService;
    }

    /// <inheritdoc />
    protected override async void OnLoad()
    {
        base.OnLoad();

        SettingsItems = await navigationService.GetSettingsNavigationItemsAsync();
    }
}
