/*
 * Lets the user pick apps from the "App Library" list and write them to a JSON catalog file.
 * OnLoad builds the app rows, the filter options and a CollectionViewSource whose Filter event is
 * OnFilter, so every count, label and selection check reads the filtered view rather than the full
 * Apps list. Changing the search text or the filters calls ApplyFiltersCommand, which refreshes
 * the view and re-raises the derived properties. Selection changes go through OnCollectionChanged
 * or the batch command to update the selection label and Export's enabled state. Export asks for a
 * path, writes the catalog, reports it through ExportArgs.OnExported and closes.
 */
using CyneRix.ClientApp.Common;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels
{
    public class ExportAppCatalogViewModel : DialogViewModel
    {
        private readonly IApplicationManager applicationManager;
        private readonly IAppCatalogTransferService appCatalogTransferService;
        /// <summary>
        /// Holds "Type" options and "Category" options together; OnFilter tells them apart by
        /// FilterType.
        /// </summary>
        private ObservableCollection<FilterOption> filters = new ObservableCollection<FilterOption>();

        private string searchQuery;
        /// <summary>
        /// Supplies the OnExported callback that receives the new catalog entry after a successful
        /// export.
        /// </summary>
        private readonly ExportArgs ExportArgs;
        private static readonly Version DefaultVersion = new Version(1, 0, 0, 0);
        private const int InitRevision = 1;
        private static readonly string JsonExtension = "JSON file (*.json)|*.json";
        private AutoNotifyCollection<ExportApplicationViewModel> apps = new AutoNotifyCollection<ExportApplicationViewModel>();

        private CollectionViewSource appsViewSource;

        public string SearchQuery
        {
            get { return searchQuery; }
            set
            {
                // The filter re-runs only when the text actually changes, because SetProperty
                // returns false for an equal value.
                if (SetProperty(ref searchQuery, value))
                {
                    ApplyFiltersCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// An option whose IsActive is null counts as inactive, the same as false.
        /// </summary>
        private IEnumerable<FilterOption> ActiveFilters => Filters?.Where(filter => filter.IsActive.GetValueOrDefault()) ?? Array.Empty<FilterOption>();

        public ObservableCollection<FilterOption> Filters
        {
            get { return filters; }
            private set { SetProperty(ref filters, value); }
        }

        /// <summary>
        /// Counts only the rows that pass OnFilter, so it is false when the current filters hide
        /// everything.
        /// </summary>
        public bool HasFilteredItems => AppsViewSource?.View?.OfType<ApplicationViewModelBase>().Count() > 0;

        /// <summary>
        /// Null until OnLoad has created AppsViewSource; the comparison in SelectionLabel then
        /// fails and the label shows "-".
        /// </summary>
        public int? SelectedAppsCount => AppsViewSource?.View?.OfType<ExportApplicationViewModel>()?.Where(app => app.IsSelected.GetValueOrDefault())?.Count();

        public string SelectionLabel => SelectedAppsCount > 0 ? string.Format(GetLocalized("Dialogs_SelectionLabel_Format"), SelectedAppsCount, TotalAppsCount) : string.Format(GetLocalized("Dialogs_SelectionLabel_Format"), "-", TotalAppsCount);

        public string SearchWatermark => string.Format(GetLocalized("Dialogs_SearchBox_WatermarkFormat"), TotalAppsCount);

        /// <summary>
        /// Counts the filtered view, not Apps, so the search watermark shows how many rows are
        /// currently visible.
        /// </summary>
        public int? TotalAppsCount => AppsViewSource?.View?.OfType<ApplicationViewModelBase>().Count();

        public ExportAppCatalogViewModel(ExportArgs exportArgs, IApplicationManager applicationManager, IAppCatalogTransferService appCatalogTransferService)
        {
            ExportArgs = exportArgs;
            this.applicationManager = applicationManager;
            this.appCatalogTransferService = appCatalogTransferService;
        }

        public AutoNotifyCollection<ExportApplicationViewModel> Apps
        {
            get { return apps; }
            private set { SetProperty(ref apps, value); }
        }

        public CollectionViewSource AppsViewSource
        {
            get { return appsViewSource; }
            private set { SetProperty(ref appsViewSource, value); }
        }

        /// <summary>
        /// Tri-state for a "select all" box: true when every visible row is selected, false when
        /// none are or nothing is visible, null when the selection is mixed. For example, 3 visible
        /// rows with 1 selected give null. A row whose IsSelected is null fails both All checks and
        /// makes the result null.
        /// </summary>
        public bool? IsAllAppsSelected
        {
            get
            {
                var items = AppsViewSource?.View?.OfType<ExportApplicationViewModel>()?.ToList() ?? new List<ExportApplicationViewModel>();
                if (items.Count == 0)
                {
                    return false;
                }

                if (items.All(a => a.IsSelected.GetValueOrDefault()))
                {
                    return true;
                }

                if (items.All(a => a.IsSelected == false))
                {
                    return false;
                }

                return null;
            }
        }

        #region Commands

        private ICommand closeCommand;
        public ICommand CloseCommand => closeCommand ?? (closeCommand = new DelegateCommand(() => Close()));

        private ICommand exportCommand;
        /// <summary>
        /// Export is enabled only while at least one visible row is selected, so hidden selected
        /// rows are never exported.
        /// </summary>
        public ICommand ExportCommand => exportCommand ?? (exportCommand = new DelegateCommand(OnExportCommandExecuted, () => HasAnythingSelected()));

        private ICommand batchSelectionUpdateCommand;
        public ICommand BatchSelectionUpdateCommand => batchSelectionUpdateCommand ?? (batchSelectionUpdateCommand = new DelegateCommand<bool?>(OnBatchSelectionUpdateCommandExecute));

        private ICommand applyFiltersCommand;
        public ICommand ApplyFiltersCommand => applyFiltersCommand ?? (applyFiltersCommand = new DelegateCommand(OnApplyFiltersCommandExecuted));

        private bool HasAnythingSelected()
        {
            var apps = AppsViewSource?.View?.OfType<ExportApplicationViewModel>()?.Where(app => app.IsSelected.GetValueOrDefault())?.ToList() ?? new List<ExportApplicationViewModel>();
            return apps.Any(a => a.IsSelected.GetValueOrDefault());
        }

        /// <summary>
        /// Applies the select-all box state to the visible rows only. A null state, which is the
        /// mixed value, is ignored. The handler is detached during the loop so it cannot fire for
        /// each change made here. The same notifications are then raised once at the end.
        /// </summary>
        private void OnBatchSelectionUpdateCommandExecute(bool? state)
        {
            var items = AppsViewSource.View?.OfType<ExportApplicationViewModel>()?.ToList() ?? new List<ExportApplicationViewModel>();
            if (items.Count == 0 || state == null)
            {
                return;
            }

            Apps.CollectionChanged -= OnCollectionChanged;
            foreach (var item in items)
            {
                item.IsSelected = state.Value;
            }

            Apps.CollectionChanged += OnCollectionChanged;

            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(SelectedAppsCount));
            RaisePropertyChanged(nameof(SelectionLabel));
            ExportCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Builds the option list only once. A later call keeps the existing options and their
        /// IsActive states. "All Apps" and every category start active, so at first no row is
        /// hidden.
        /// </summary>
        private void InitializeFilters()
        {
            if (Filters?.Any() ?? false)
            {
                return;
            }

            var listOptions = new List<FilterOption>
            {
                new FilterOption() {Option = "All Apps", Type = FilterType.Type, IsActive = true },
                new FilterOption() {Option = "My Apps", Type = FilterType.Type },
                new FilterOption() {Option = "Currently Enabled Apps", Type = FilterType.Type },
                new FilterOption() {Option = "Non-portable Apps", Type = FilterType.Type },
                new FilterOption() {Option = "Portable Apps", Type = FilterType.Type },
            };

            // The ARM option is offered only when at least one app is ARM-based.
            if (Apps.Any(x => x.IsArmApp))
            {
                listOptions.Add(new FilterOption() { Option = "ARM-based Apps", Type = FilterType.Type });
            }

            // Categories are de-duplicated and sorted, so five apps in two categories give two
            // category options in alphabetical order.
            var categories = Apps
                                    .Select(app => app.Category)
                                    .Distinct()
                                    .OrderBy(category => category)
                                    .ToList();

            listOptions.AddRange(categories.Select(category => new FilterOption() { Option = category, Type = FilterType.Category, IsActive = true }));

            var options = new ObservableCollection<FilterOption>();
            foreach (var option in listOptions)
            {
                options.Add(option);
            }

            Filters = options;
        }

        /// <summary>
        /// Works on the visible selected rows, the same set that enables the command. Cancelling
        /// the save dialog returns an empty name and ends the export before anything is written.
        /// </summary>
        private async void OnExportCommandExecuted()
        {
            var selectedApps = AppsViewSource.View?.OfType<ExportApplicationViewModel>()?.Where(app => app.IsSelected.GetValueOrDefault())?.ToList() ?? new List<ExportApplicationViewModel>();

            var fileName = DialogService.ShowSaveDialog(GetFormattedFileName(selectedApps.Count), JsonExtension);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var content = new AppCatalogInfo
            {
                Version = DefaultVersion
            };

            // The file stores ShortName while the callback entry below stores Name, so the two
            // lists can differ in their names.
            content.Applications = new List<ApplicationInfo>(selectedApps.Select(app => new ApplicationInfo()
            {
                Name = app.ShortName,
                IsPortable = app.IsPortable,
                Vendor = app.Vendor,
                IconUrl = app.IconUrl,
                Version = app.Version,
                IsArm = app.IsArmApp
            }));

            // The alert, the callback and Close run only after ExportAsync completes; a failed write
            // is reported and leaves the dialog open.
            try
            {
                await appCatalogTransferService.ExportAsync(fileName, content);
            }
            catch (Exception e)
            {
                DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToExportAppCatalog_MessageFormat"), fileName, e.Message));
                return;
            }

            DialogService.ShowAlert(string.Format(GetLocalized("Dialogs_ExportTemplate_Export_MessageFormat"), Path.GetFileName(fileName)));

            // The caller gets a fresh entry stamped with the local time, action "Export" and
            // revision 1.
            ExportArgs.OnExported?.Invoke(new AppCatalogTemplate()
            {
                Name = Path.GetFileName(fileName),
                FilePath = fileName,
                Modified = DateTime.Now,
                Action = "Export",
                Revision = InitRevision,
                Applications = new List<ApplicationInfo>(selectedApps.Select(sa => new ApplicationInfo
                {
                    IconUrl = sa.IconUrl,
                    Version = sa.Version,
                    IsPortable = sa.IsPortable,
                    Name = sa.Name,
                    Vendor = sa.Vendor,
                    IsArm = sa.IsArmApp,
                })),
            });

            Close();
        }

        /// <summary>
        /// Suggests a default file name. For example, 3 gives "Home-Updater-App-List-3-Apps.json",
        /// and any count of 1 or less gives the "1-App" form.
        /// </summary>
        private static string GetFormattedFileName(int totalApps)
        {
            string appCount = totalApps > 1 ? $"{totalApps}-Apps" : "1-App";
            return $"Home-Updater-App-List-{appCount}.json";
        }

        /// <summary>
        /// The view is built with live filtering off, so rows are re-tested only when Refresh runs
        /// here. After it, every count based on the view is out of date and is raised again.
        /// </summary>
        private void OnApplyFiltersCommandExecuted()
        {
            AppsViewSource?.View?.Refresh();

            RaisePropertyChanged(nameof(SelectedAppsCount));
            RaisePropertyChanged(nameof(TotalAppsCount));
            RaisePropertyChanged(nameof(HasFilteredItems));
            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(SearchWatermark));
            RaisePropertyChanged(nameof(SelectionLabel));
            ExportCommand.RaiseCanExecuteChanged();
        }

        #endregion Commands

        #region Events

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(SelectedAppsCount));
            RaisePropertyChanged(nameof(SelectionLabel));
            ExportCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Row test for the view. Only the first active Type option is used. "All Apps", or no
        /// active Type option, adds no type condition. After that the row's category must be among
        /// the active categories, so turning all categories off hides every row. Last, the search
        /// text is matched against Name without regard to case, using ToUpperInvariant on both
        /// sides.
        /// </summary>
        private void OnFilter(object sender, FilterEventArgs e)
        {
            var passed = true;
            var app = e.Item as ExportApplicationViewModel;

            var filterType = ActiveFilters?.FirstOrDefault(s => s.Type == FilterType.Type)?.Option ?? string.Empty;
            var categoryFilters = ActiveFilters?.Where(s => s.Type == FilterType.Category)?.Select(s => s.Option) ?? Array.Empty<string>();

            // Keeps only rows that are selected and selectable. Because live filtering is off,
            // rows selected after the last refresh stay hidden until the filters are applied
            // again.
            if (string.Equals("Currently Enabled Apps", filterType) && (app.IsSelected == false || !app.CanSelect))
            {
                e.Accepted = false;
                return; // not passed
            }

            if (string.Equals("ARM-based Apps", filterType) && !app.IsArmApp)
            {
                e.Accepted = false;
                return; // not passed
            }

            if (string.Equals("My Apps", filterType) && !app.IsInstalled)
            {
                e.Accepted = false;
                return; // not passed
            }

            // IsPortable is compared with true and with false, so a null IsPortable passes both
            // the portable and the non-portable filter.
            if (string.Equals("Non-portable Apps", filterType) && app.IsPortable == true)
            {
                e.Accepted = false;
                return; // not passed
            }

            if (string.Equals("Portable Apps", filterType) && app.IsPortable == false)
            {
                e.Accepted = false;
                return; // not passed
            }

            if (!categoryFilters.Contains(app.Category))
            {
                e.Accepted = false;
                return; // not passed
            }

            if (!string.IsNullOrWhiteSpace(SearchQuery) && !(app?.Name ?? String.Empty).ToUpperInvariant().Contains(SearchQuery.ToUpperInvariant()))
            {
                passed = false;
            }

            e.Accepted = passed;
        }

        /// <summary>
        /// The handler is removed from the old collection before Apps is replaced. Otherwise a
        /// repeated load would leave it attached to a list no longer shown. Rows are sorted by Name
        /// and all start unselected.
        /// </summary>
        protected override void OnLoad()
        {
            Apps.CollectionChanged -= OnCollectionChanged;

            var apps = applicationManager.GetApps("App Library");

            Apps = apps.Select(a => new ExportApplicationViewModel()
            {
                ExecutableUrl = a.ExecutableUrl,
                IconUrl = a.IconUrl,
                Name = a.Name,
                Vendor = a.Vendor,
                Version = a.Version,
                IsPortable = a.IsPortable,
                Category = a.Category,
                IsSelected = false,
                IsInstalled = (a as LibraryApplicationViewModel)?.Status == InstallationStatus.Installed,
                IsArmApp = a.IsArmApp
            }).OrderBy(a => a.Name).ToList().ToAutoNotifyCollection();

            Apps.CollectionChanged += OnCollectionChanged;

            // Live filtering is turned off, so changes to row properties do not re-filter the view
            // by themselves.
            AppsViewSource = new CollectionViewSource { Source = Apps, IsLiveFilteringRequested = false };

            // The filters must exist before OnFilter is attached, because OnFilter reads
            // ActiveFilters for every row.
            InitializeFilters();

            AppsViewSource.Filter += OnFilter;

            // These properties all read AppsViewSource, which was just replaced, so bindings must
            // read them again.
            RaisePropertyChanged(nameof(TotalAppsCount));
            RaisePropertyChanged(nameof(IsAllAppsSelected));
            RaisePropertyChanged(nameof(SelectedAppsCount));
            RaisePropertyChanged(nameof(HasFilteredItems));
            RaisePropertyChanged(nameof(ActiveFilters));
            RaisePropertyChanged(nameof(SearchWatermark));
            RaisePropertyChanged(nameof(SelectionLabel));
            ExportCommand?.RaiseCanExecuteChanged();
        }

        #endregion Events
    }
}
