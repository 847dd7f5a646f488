/*
 * Loads the installed applications off the UI thread and wraps them in an AutoNotifyCollection.
 * They are shown through a CollectionViewSource whose Filter handler applies, in order, a
 * library/user type choice, a portable/non-portable check and a case-insensitive name search.
 * Counts, labels and the tri-state select-all value are all computed from the filtered view, so
 * every step that changes the view or the selection must raise those properties and refresh
 * command availability by hand. Single and batch uninstalls share one helper, which marks the item
 * busy, runs the uninstall, clears any portable registration and then checks the installed-apps
 * registry. Load and refresh both rebuild the collection and a new view source, then reattach
 * their handlers.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Input;
using CyneRix.ClientApp.Common;
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Popups;
using CyneRix.ClientApp.Services.Extensions;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Settings;
using Prism.Commands;

namespace CyneRix.ClientApp.ViewModels
{
    public class UninstallerViewModel : BaseViewModel
    {
        /// <summary>
        /// Filter string for the save dialog in the "description|pattern" form, so only .csv files
        /// are offered.
        /// </summary>
        private const string CsvExtension = "CSV file (*.csv)|*.csv";
        private readonly IApplicationManager applicationManager;
        private readonly IInstallationManager installationManager;
        private readonly IRegistryManager registryManager;
        private readonly IDialogService dialogService;
        private string filterQuery;
        private CollectionViewSource uninstallAppsViewSource;
        private AutoNotifyCollection<UninstallApplicationModel> uninstallApps;
        private ICommand batchSelectionUpdateCommand;
        private ICommand filterCommand;
        private ICommand uninstallSelectedAppsCommand;
        private ICommand uninstallAppCommand;
        private ICommand refreshCommand;
        private ICommand exportCsvCommand;
        private ObservableCollection<FilterOption> filters = new ObservableCollection<FilterOption>();

        /// <summary>
        /// Counts only the items that pass the filter, not the whole collection; before a view
        /// exists the null comparison yields false.
        /// </summary>
        public bool HasFilteredItems => UninstallAppsViewSource?.View?.OfType<UninstallApplicationModel>().Count() > 0;
        /// <summary>
        /// Tri-state for the select-all checkbox: true when every visible item is selected, false
        /// when none are or the view is empty or missing, and null when mixed. For example, with 3
        /// visible items and 2 selected the result is null.
        /// </summary>
        public bool? IsAllAppsSelected => UninstallAppsViewSource?.View?.OfType<UninstallApplicationModel>()?.ToList() is var appsList
            && appsList is { Count: > 0 } ? appsList.All(a => a.IsSelected) ? true : appsList.All(a => !a.IsSelected) ? false : null : false;
        
        public string FilterQuery
        {
            get { return filterQuery; }
            set
            {
                // SetProperty returns true only on an actual change, so setting the same text
                // again does not refilter.
                if (SetProperty(ref filterQuery, value))
                {
                    // Reruns the filter on each change of the search text.
                    FilterCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// The visible count fills the watermark format, so if 12 apps pass the filter, 12 is
        /// inserted.
        /// </summary>
        public string SearchWatermark => string.Format(GetLocalized("UninstallerView_SearchBox_WtermarkFormat"), TotalAppsCount);
        public int TotalAppsCount => UninstallAppsViewSource?.View?.OfType<UninstallApplicationModel>()?.Count() ?? 0;
        public int SelectedAppsCount => UninstallAppsViewSource?.View?.OfType<UninstallApplicationModel>().Count(x => x.IsSelected) ?? 0;
        /// <summary>
        /// One selected item gets its own wording; two or more insert the count, for example 3 into
        /// the multiple-selection format.
        /// </summary>
        public string SelectedItemsLabel => SelectedAppsCount switch
        {
            0 => GetLocalized("UninstallerView_NoSelection_Label"),
            1 => GetLocalized("UninstallerView_SingleSelection_Label"),
            _ => string.Format(GetLocalized("UninstallerView_MultipleSelection_LabelFormat"), SelectedAppsCount)
        };

        /// <summary>
        /// An IsActive of null counts as inactive, so only options explicitly set to true take
        /// part.
        /// </summary>
        private IEnumerable<FilterOption> ActiveFilters => Filters?.Where(filter => filter.IsActive.GetValueOrDefault()) ?? Array.Empty<FilterOption>();

        public ObservableCollection<FilterOption> Filters
        {
            get { return filters; }
            private set { SetProperty(ref filters, value); }
        }

        public CollectionViewSource UninstallAppsViewSource
        {
            get { return uninstallAppsViewSource; }
            private set { SetProperty(ref uninstallAppsViewSource, value); }
        }

        public AutoNotifyCollection<UninstallApplicationModel> UninstallApps
        {
            get { return uninstallApps; }
            private set{ SetProperty(ref uninstallApps, value); }
        }

        /// <summary>
        /// The parameter is the requested selection state; the handler ignores null.
        /// </summary>
        public ICommand BatchSelectionUpdateCommand => batchSelectionUpdateCommand ??= new DelegateCommand<bool?>(OnBatchSelectionUpdateCommandExecute);
        public ICommand FilterCommand => filterCommand ??= new DelegateCommand(OnFilterCommandExecuted);

        /// <summary>
        /// Refreshing the view reruns OnFilter for every item, and every derived property reads
        /// from that view, so each must be re-raised afterwards or the bindings keep stale values.
        /// </summary>
        private void OnFilterCommandExecuted()
        {
            UninstallAppsViewSource?.View?.Refresh();
            RaisePropertyChanged(nameof(TotalAppsCount));
            RaisePropertyChanged(nameof(SelectedAppsCount));
            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(HasFilteredItems));
            RaisePropertyChanged(nameof(SearchWatermark));
            RaisePropertyChanged(nameof(SelectedItemsLabel));
            UninstallSelectedAppsCommand.RaiseCanExecuteChanged();
            ExportCsvCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enabled only with at least one visible selected item and no visible uninstall running;
        /// it is re-evaluated only when RaiseCanExecuteChanged is called.
        /// </summary>
        public ICommand UninstallSelectedAppsCommand => uninstallSelectedAppsCommand ??= new DelegateCommand(UninstallSelectedAppsCommandExecuted, () => SelectedAppsCount > 0 && !HasAnythingInProgress());

        /// <summary>
        /// No CanExecute; the row's item arrives as the command parameter.
        /// </summary>
        public ICommand UninstallAppCommand => uninstallAppCommand ??= new DelegateCommand<UninstallApplicationModel>(UninstallAppCommandExecuted);
        public ICommand RefreshCommand => refreshCommand ??= new DelegateCommand(OnRefreshCommandExecuted);
        /// <summary>
        /// Export needs at least one visible row and no uninstall in progress.
        /// </summary>
        public ICommand ExportCsvCommand => exportCsvCommand ??= new DelegateCommand(OnExportCsvCommandExecuted, () => HasFilteredItems && !HasAnythingInProgress());

        public UninstallerViewModel(IApplicationManager applicationManager, IInstallationManager installationManager, IRegistryManager registryManager, IDialogService dialogService)
        {
            this.applicationManager = applicationManager;
            this.installationManager = installationManager;
            this.registryManager = registryManager;
            this.dialogService = dialogService;

            // The Type options behave as a single choice, because OnFilter uses only the first
            // active one. The Category options are checked for membership, so with both active
            // nothing is hidden by portability. These option strings must match the literals in
            // OnFilter exactly.
            Filters = new ObservableCollection<FilterOption>
            {
                new FilterOption { Type = FilterType.Type, Option = "All Apps", IsActive = true },
                new FilterOption { Type = FilterType.Type, Option = "Apps from App Library" },
                new FilterOption { Type = FilterType.Type, Option = "User-Installed Apps" },
                new FilterOption { Type = FilterType.Category, Option = "Non-portable Apps", IsActive = true },
                new FilterOption { Type = FilterType.Category, Option = "Portable Apps", IsActive = true }
            };

            // The watermark and the selection label come from localized resources, so they are
            // re-raised when the language changes.
            EventAggregator.GetEvent<LocalizationChanged>().Subscribe(OnLocalizationChanged);
        }

        private void OnExportCsvCommandExecuted()
        {
            string saveFile = null;
            try
            {
                // Uses the filtered and sorted view, so the export holds exactly the rows on
                // screen, in their order.
                var apps = UninstallAppsViewSource.View?.OfType<UninstallApplicationModel>() ??  Array.Empty<UninstallApplicationModel>();
                saveFile = dialogService.ShowSaveDialog(string.Empty, CsvExtension, null);

                // A cancelled dialog returns an empty path and ends the export with nothing
                // written or shown.
                if (string.IsNullOrEmpty(saveFile)) return;

                // Each key is a column name, and its list collects one value per exported app, in
                // view order, before ToCsv turns the dictionary into text.
                var columns = new Dictionary<string, List<string>>
                {
                    { nameof(UninstallApplicationModel.DisplayName), new List<string>() },
                    { nameof(UninstallApplicationModel.Version), new List<string>() },
                    { nameof(UninstallApplicationModel.Publisher), new List<string>() },
                    { nameof(UninstallApplicationModel.UninstallArgs), new List<string>() },
                    { nameof(UninstallApplicationModel.InstallDate), new List<string>() }
                };

                foreach (var app in apps)
                {
                    // Reflection reads every public property and keeps only those that have a
                    // dictionary key, so each column gets exactly one entry per app; a null value
                    // is added as null.
                    var properties = app.GetType().GetProperties();

                    foreach (var propertyInfo in properties)
                    {
                        if (columns.TryGetValue(propertyInfo.Name, out var value))
                        {
                            columns[propertyInfo.Name].Add(propertyInfo.GetValue(app, null)?.ToString());
                        }
                    }
                }

                // An existing file at the chosen path is overwritten.
                File.WriteAllText(saveFile, columns.ToCsv());

                dialogService.ShowInfo(GetLocalized("UninstallerView_ExportCompleted_Dialog_Title"), string.Format(GetLocalized("UninstallerView_ExportCompleted_Dialog_MessageFormat"), saveFile));
            }
            catch (Exception ex)
            {
                // Any failure, such as a locked or denied path, is logged and then shown with the
                // exception message; nothing is retried.
                Logger.LogError("Unable to export CSV file", ex);
                dialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToExportCsv_MessageFormat"), saveFile, ex.Message));
            }
        }

        /// <summary>
        /// Returns true when the app's registry key no longer appears in the installed-apps query
        /// after the uninstall, and false when it is still there. Exceptions are logged and
        /// rethrown, so they reach the caller.
        /// </summary>
        private async Task<bool> InternalUninstallApplicationAsync(UninstallApplicationModel app)
        {
            try
            {
                // While this flag is set, batch selection skips the item, the item is skipped by a
                // batch run, and batch uninstall and export are disabled; the finally block always
                // clears it.
                app.IsUninstalling = true;

                var command = new UninstallCommandArgs
                {
                    Name = app.DisplayName,
                    UninstallArgs = app.UninstallArgs,
                    IsPortable = app.IsPortable,
                };

                // Passed CancellationToken.None, so a started uninstall cannot be cancelled from
                // here.
                await installationManager.UninstallApplicationAsync(command, CancellationToken.None);

                // NOTE: This happens.
                //       All applications deployed through SCCM, LanviRelRMM will be installed under portable app paths,
                //       but the creators are still classified as regular apps. So when you try to uninstall them, it will
                //       fail to remove from the respective registry since it's looking at the wrong path. After uninstalling
                //       from the underlying MSI or EXE, just remove it from the Portable App path and we are done.
                //
                //       Applicable to all forced deployed PSADT applications.
                if (app.IsPortable)
                {
                    // A portable app must still have an entry in the portable-apps registry; if
                    // none is found, the exception skips the success check and the removal from
                    // the list.
                    var registryObject = registryManager.GetRegistryObject(
                        RegistryQuery.PortableAppsQuery, ro => string.Equals(ro.RegKey, app.AssociatedRegistryKey)) ??
                        throw new Exception($"Application {app.DisplayName} was not found in registry.");

                    // The configured portables location is passed along with the entry to remove.
                    var portablePath = SettingsManager.GetDownloadSettings().PortablesLocation;
                    registryManager.RemovePortableApp(registryObject, portablePath);
                }

                // Success is judged by the registry rather than by the uninstall call, so a
                // removal that leaves the key in place counts as a failure.
                var result = registryManager.GetRegistryObject(RegistryQuery.InstalledAppsQuery, ro => string.Equals(ro.RegKey, app.AssociatedRegistryKey));
                return result is null;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
            finally
            {
                app.IsUninstalling = false;
            }
        }

        private async void UninstallSelectedAppsCommandExecuted()
        {
            try
            {
                // The visible selection is captured before the confirmation, and the uninstalls
                // then run one at a time, each awaited before the next starts.
                var selectedList = UninstallAppsViewSource.View.OfType<UninstallApplicationModel>().Where(app => app.IsSelected).ToList();
                // The answer is a nullable bool; null, such as a closed dialog, is treated the
                // same as no.
                var popupAnswer = DialogService.ShowConfirmation<ConfirmationPopup>(ConfirmationArgs.UninstallerArgs);

                // NOTE: Stop here when the user said no.
                if (!popupAnswer.GetValueOrDefault())
                {
                    return;
                }

                var removedApps = new List<string>();

                foreach (var app in selectedList)
                {
                    // Skips items already being uninstalled, for example through their row
                    // command.
                    if (!app.IsUninstalling)
                    {
                        try
                        {
                            // A false result or a failure leaves the app in the list, still selected.
                            if (await InternalUninstallApplicationAsync(app))
                            {
                                // NOTE: Remove app from the view because the uninstall was successful.
                                UninstallApps.Remove(app);
                                // Names are collected so that one event covers the whole batch.
                                removedApps.Add(app.DisplayName);
                            }
                        }
                        catch (Exception e)
                        {
                            // Already logged by the helper; shown, and the batch goes on.
                            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToPerformOperation_MessageFormat"), e.Message));
                        }
                    }
                }

                // No event is published when nothing was removed.
                if (removedApps.Count > 0)
                {
                    EventAggregator.GetEvent<ApplicationRemoved>().Publish(new ApplicationRemoved
                    {
                        RemovedApps = removedApps
                    });
                }

            }
            finally
            {
                // Runs on decline, success or exception alike, so counts and command state always
                // match the collection afterwards.
                RaisePropertyChanged(nameof(TotalAppsCount));
                RaisePropertyChanged(nameof(SelectedAppsCount));
                RaisePropertyChanged(nameof(SearchWatermark));
                RaisePropertyChanged(nameof(SelectedItemsLabel));
                RaisePropertyChanged(nameof(HasFilteredItems));
                UninstallSelectedAppsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// No confirmation is asked here; the uninstall starts immediately for the given item.
        /// </summary>
        private async void UninstallAppCommandExecuted(UninstallApplicationModel app)
        {
            try
            {
                // If the key is still registered, this returns before removal or the event, but
                // the finally block still refreshes counts.
                if (!await InternalUninstallApplicationAsync(app)) return;
                // NOTE: Remove app from the view because the uninstall was successful.
                UninstallApps.Remove(app);
                // NOTE: Since we are using the event aggregator for the notification and not the package client app
                //       let's use the same design alghorithm for both package notification and these ones so we can easily reuse
                //       the same piece of component.
                EventAggregator.GetEvent<ApplicationRemoved>().Publish(new ApplicationRemoved
                {
                    RemovedApps = new List<string> { app.DisplayName }
                });
            }
            finally
            {
                RaisePropertyChanged(nameof(TotalAppsCount));
                RaisePropertyChanged(nameof(SelectedAppsCount));
                RaisePropertyChanged(nameof(SearchWatermark));
                RaisePropertyChanged(nameof(SelectedItemsLabel));
                RaisePropertyChanged(nameof(HasFilteredItems));
                UninstallSelectedAppsCommand.RaiseCanExecuteChanged();
            }
        }

        private async void OnRefreshCommandExecuted()
        {
            // NOTE: Remove the existing event handlers, everything will be re-instantiated.
            UninstallAppsViewSource?.Filter -= OnFilter;
            // The handler is detached from the old collection before it is replaced, so the
            // discarded instance no longer reaches this view model.
            UninstallApps?.CollectionChanged -= OnCollectionChanged;
            // While this awaits, the old list and view stay bound.
            UninstallApps = await GetAppsAsync();
            UninstallApps.CollectionChanged += OnCollectionChanged;
            // NOTE: We need to create a new instance of this because of the issues we had when we are trying
            //       to add the event handlers. The previous ViewSource will throw an exception,
            //       "Handler already contained".
            UninstallAppsViewSource = new CollectionViewSource
            {
                Source = UninstallApps
            };
            // The filter is attached to the new source, whose fresh view carries no sort
            // descriptions, so any previous sort is dropped.
            UninstallAppsViewSource.Filter += OnFilter;

            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(TotalAppsCount));
            RaisePropertyChanged(nameof(HasFilteredItems));
            RaisePropertyChanged(nameof(SearchWatermark));
            // NOTE: This is to update the UI and status of the commands, also make sure that if there are items that is not selected
            //       these will be disabled. Do not remove.
            UninstallSelectedAppsCommand.RaiseCanExecuteChanged();
            // NOTE: Export csv for the filtered
            ExportCsvCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Looks only at items that pass the current filter, so an uninstall running on a hidden
        /// item does not count.
        /// </summary>
        private bool HasAnythingInProgress()
        {
            var appsList = UninstallAppsViewSource?.View?.OfType<UninstallApplicationModel>()?.ToList() ?? new List<UninstallApplicationModel>();

            // An empty or missing view reports nothing in progress, so it never disables commands
            // on its own.
            if (appsList.Count == 0) return false;

            return appsList.Any(app => app.IsUninstalling);
        }

        /// <summary>
        /// Runs on changes to the collection itself, such as removal after a successful uninstall,
        /// and keeps the select-all state and batch command in step.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(SelectedAppsCount));

            UninstallSelectedAppsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Applies the state only to visible items; hidden items keep their selection and busy
        /// items are left unchanged.
        /// </summary>
        private void OnBatchSelectionUpdateCommandExecute(bool? state)
        {
            var viewCollection = UninstallAppsViewSource?.View?.OfType<UninstallApplicationModel>()?.ToList() ??
                                            new List<UninstallApplicationModel>();

            // NOTE: Do not update the state if we don't have any items in the collection.
            if (viewCollection.Count == 0 || state == null) return;

            // Detached during the loop so any notifications raised meanwhile don't run the handler
            // once per item; the properties are raised once after the loop instead.
            UninstallApps.CollectionChanged -= OnCollectionChanged;

            foreach (var viewModel in viewCollection)
            {
                if (!viewModel.IsUninstalling)
                {
                    viewModel.IsSelected = state.Value;
                }
            }

            UninstallApps.CollectionChanged += OnCollectionChanged;

            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(SelectedAppsCount));
            RaisePropertyChanged(nameof(SelectedItemsLabel));
            UninstallSelectedAppsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Checks run in a fixed order: type, then portability, then name. For example, with
        /// "User-Installed Apps" active a library app is rejected at the first step. With "Portable
        /// Apps" inactive a portable app is rejected at the second. With the query "edit", "Text
        /// Editor" is accepted at the last.
        /// </summary>
        private void OnFilter(object sender, FilterEventArgs e)
        {
            var result = true;
            // The source holds only UninstallApplicationModel items, so the cast is relied on
            // without a check.
            var appModel = e.Item as UninstallApplicationModel;
            var portableFilterTag = appModel!.IsPortable ? "Portable Apps" : "Non-portable Apps";
            // When no Type option is active, this falls back to All Apps, which lets every app
            // past the type step.
            var selectedFilterType = ActiveFilters?.FirstOrDefault(x => x.Type is FilterType.Type && x.IsActive.GetValueOrDefault())?.Option ?? "All Apps";
            var activeFilterOptions = ActiveFilters?.Where(x => x.IsActive.GetValueOrDefault()).Select(x => x.Option).ToList() ?? new List<string>();

            // NOTE: Select only type of apps that is only in software library or user-installed (non-library).
            if (string.Equals(selectedFilterType, "User-Installed Apps") && appModel.IsLibraryApplication)
            {
                e.Accepted = false;
                return;
            }
            else if (string.Equals(selectedFilterType, "Apps from App Library") && !appModel.IsLibraryApplication)
            {
                e.Accepted = false;
                return;
            }

            // The app's portability tag must be among the active option names, or it is hidden
            // whatever the search text.
            if (!activeFilterOptions.Contains(portableFilterTag))
            {
                e.Accepted = false;
                return;
            }

            if (!string.IsNullOrWhiteSpace(FilterQuery))
            {
                var itemName = appModel?.DisplayName ?? string.Empty;

                // Both sides are upper-cased invariantly, making this a case-insensitive substring
                // match.
                if (!itemName.ToUpperInvariant().Contains(FilterQuery.ToUpperInvariant()))
                {
                    result = false;
                }
            }

            e.Accepted = result;
        }

        private async Task<AutoNotifyCollection<UninstallApplicationModel>> GetAppsAsync()
        {
            try
            {
                ShowBusyIndicator("Uninstaller loading", GetLocalized("UninstallerView_Busy_Content"));

                // Task.Run keeps the application query off the UI thread while the busy indicator
                // is shown.
                var apps = await Task.Run(() => applicationManager.GetAppsToUninstall());

                // A fixed half-second pause keeps the busy indicator up at least that long after
                // the query returns.
                await Task.Delay(TimeSpan.FromMilliseconds(500));

                // Sorted by name and then passed through Distinct, using the model's own equality;
                // each call yields a new collection instance.
                return apps.OrderBy(a => a.DisplayName).Distinct().ToAutoNotifyCollection();
            }
            finally
            {
                // The indicator is hidden even when the query throws; the exception continues to
                // the caller.
                HideBusyIndicator();
            }
        }

        protected override async void OnLoad()
        {
            // The guard makes this load run once; IsLoaded is set true in the finally block even
            // after a failure, so later reloads come only from the refresh command.
            if (IsLoaded) return;

            try
            {
                IsLoaded = false;

                UninstallApps = await GetAppsAsync();
                // Subscribed so that removals after an uninstall update the selection properties
                // and the batch command.
                UninstallApps.CollectionChanged += OnCollectionChanged;
                // NOTE: What is happening here? The Defualt View Source is not really depending on your
                //       AutoNotifyCollection or ObservableCollection instance. If this is the case, flipping the
                //       items won't be reflected to your view.
                UninstallAppsViewSource = new CollectionViewSource { Source = UninstallApps };
                UninstallAppsViewSource.Filter += OnFilter;
                
                RaisePropertyChanged(nameof(IsAllAppsSelected));
                RaisePropertyChanged(nameof(TotalAppsCount));
                RaisePropertyChanged(nameof(HasFilteredItems));
                RaisePropertyChanged(nameof(SearchWatermark));

                // NOTE: This is to update the UI and status of the commands, also make sure that if there are items that is not selected
                //       these will be disabled. Do not remove.
                UninstallSelectedAppsCommand.RaiseCanExecuteChanged();
                ExportCsvCommand.RaiseCanExecuteChanged();
            }
            catch (Exception e)
            {
                // A load failure is shown with its message and logged, leaving the list empty.
                DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToLoadUninstaller_MessageFormat"), e.Message));
                Logger.LogException(e);
            }
            finally
            {
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Each call replaces any previous sort with a single column, given as a property name; a
        /// null direction means ascending.
        /// </summary>
        public void Sort(string column, ListSortDirection? direction)
        {
            var collectionView = UninstallAppsViewSource?.View;

            if (collectionView == null) return;

            collectionView.SortDescriptions.Clear();

            if (!direction.HasValue)
            {
                collectionView.SortDescriptions.Add(new SortDescription(column, ListSortDirection.Ascending));
            }
            else
            {
                collectionView.SortDescriptions.Add(new SortDescription(column, direction.Value));
            }

            // Refresh reapplies both the new sort and the current filter.
            collectionView.Refresh();
        }

        private void OnLocalizationChanged(LocalizationChanged args)
        {
            // A null message is ignored; otherwise only the two localized texts are re-raised.
            if (args == null) return;

            RaisePropertyChanged(nameof(SearchWatermark));
            RaisePropertyChanged(nameof(SelectedItemsLabel));
        }
    }
}
