using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using System.Collections.Generic;
using Prism.Navigation.Regions;
using System;

namespace CyneRix.ClientApp.ViewModels
{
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
}
