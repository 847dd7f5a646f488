/*
 * Drives the main window shell. It keeps the sidebar empty until terms-of-service acceptance is
 * known, then loads the navigation items and sends selection changes to the "Main" region. OnLoad
 * reads the stored acceptance from the registry manager; confirming the terms writes it back and
 * triggers the same item load. It also listens for language changes, which relabel the existing
 * items, and for navigation requests raised elsewhere, which select the matching item.
 */
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Resources.ApplicationsView;
using CyneRix.ClientApp.Services.Extensions;
using CyneRix.ClientApp.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly INavigationService navigationService;
        private readonly IRegistryManager registryManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Starts as an empty list rather than null so Any and FirstOrDefault work before the items
        /// are loaded.
        /// </summary>
        private IReadOnlyList<NavigationItem> navigationItems = new List<NavigationItem>();
        private NavigationItem selectedNavigationItem;
        private bool isTosAccepted;

        #endregion Private Fields

        #region Public Properties

        public IReadOnlyList<NavigationItem> NavigationItems
        {
            get => navigationItems;
            private set => SetProperty(ref navigationItems, value);
        }

        public string Titlebar => $"Northwind Labs - Home Updater v.{App.AppVersion}";

        public NavigationItem SelectedNavigationItem
        {
            get => selectedNavigationItem;
            set
            {
                SetProperty(ref selectedNavigationItem, value, () =>
                {
                    // Selecting null or an item without a view still changes the selection but
                    // does not navigate.
                    if (selectedNavigationItem?.View == null)
                    {
                        return;
                    }


                    RegionManager.RequestNavigate("Main", selectedNavigationItem.View.Name);
                });
            }
        }

        public bool IsTosAccepted
        {
            get => isTosAccepted;
            // Items are fetched asynchronously only when acceptance changes to true; switching to
            // false leaves any loaded items in place.
            set => SetProperty(ref isTosAccepted, value, async () =>
            {
                if (value)
                {
                    NavigationItems = await navigationService.GetNavigationItemsAsync();
                }
            });
        }

        #endregion Public Properties


        #region Commands Properties

        public ICommand ConfirmTosCommand => new DelegateCommand(OnConfirmTosCommandExecuted);

        #endregion Commands Properties

        #region Commands

        private void OnConfirmTosCommandExecuted()
        {
            // Acceptance is persisted before the flag is set, so the next OnLoad finds it stored.
            registryManager.SetTosAccepted();
            IsTosAccepted = true;
        }

        #endregion Commands

        #region Constructors

        public MainViewModel(INavigationService navigationService, IRegistryManager registryManager, IEventAggregator eventAggregator)
        {
            this.navigationService = navigationService;
            this.registryManager = registryManager;
            this.eventAggregator = eventAggregator;
            // Subscribing in the constructor means these events are handled even before OnLoad
            // runs.
            this.eventAggregator.GetEvent<LocalizationChanged>().Subscribe(OnLocalizationChanged);
            this.eventAggregator.GetEvent<RequestNavigate>().Subscribe(OnRequestNavigate);
        }

        #endregion Constructors


        #region Overrides

        protected override void OnLoad()
        {
            var tosModel = registryManager.GetTosModel();
            // Acceptance counts only when the stored flag is set and a non-blank version was
            // recorded with it.
            IsTosAccepted = tosModel.IsAccepted && !string.IsNullOrWhiteSpace(tosModel.Version);
            base.OnLoad();
        }

        #endregion Overrides

        #region Private Methods

        private void OnLocalizationChanged(LocalizationChanged changed)
        {
            if (!NavigationItems.Any())
            {
                return;
            }

            foreach (var item in NavigationItems)
            {
                var delimiter = '.';
                var template = "AppsView_SidebarMenu_Navigation_Item_";
                var templateType = typeof(ApplicationsView).FullName;
                // The key is the resource type's full name, a dot, the fixed prefix and the item
                // index. For example, index 2 gives "<type full
                // name>.AppsView_SidebarMenu_Navigation_Item_2".
                var key = $"{templateType}{delimiter}{template}{item.Index}";
                var localized = TranslationSource.Instance[key];
                // An empty lookup keeps the current label instead of blanking it.
                if (!string.IsNullOrEmpty(localized))
                {
                    item.DisplayName = localized;
                }
            }
        }

        private void OnRequestNavigate(RequestNavigate args)
        {
            if (args?.NavigationView == null)
            {
                return;
            }

            // Items are matched by equality of View. When no item matches, the selection stays
            // unchanged.
            var navigationItem = NavigationItems.FirstOrDefault(item => item.View == args.NavigationView);
            if (navigationItem != null)
            {
                SelectedNavigationItem = navigationItem;
            }
        }

        #endregion Private Methods
    }
}
