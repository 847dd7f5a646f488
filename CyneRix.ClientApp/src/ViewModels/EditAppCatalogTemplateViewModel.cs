/*
 * Drives a dialog that edits an app catalog template in one of two modes. In export mode it lists
 * every library app and marks those already in the template; in import mode it lists the
 * template's entries matched to library apps so they can be installed. OnLoad builds the chosen
 * collection, the filter options and a CollectionViewSource whose Filter handler applies type,
 * category and search filters. Counts, selection state and command availability are read from that
 * view and re-raised whenever the collection or the filters change. Saving rewrites the template
 * and passes it to EditTemplateArgs.OnUpdated; installing queues selected import apps and tallies
 * per-app progress.
 */
using CyneRix.ClientApp.Common;
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class EditAppCatalogTemplateViewModel : DialogViewModel
{
    /// <summary>
    /// File dialog filter in the "description|pattern" form passed to the save dialog.
    /// </summary>
    private static readonly string JsonExtension = "JSON file (*.json)|*.json";
    /// <summary>
    /// Version stamped on every catalog written by the export branch of save.
    /// </summary>
    private static readonly Version DefaultVersion = new Version(1, 0, 0, 0);
    private readonly DownloadSettings downloadSettings;
    private readonly TechnicalSettings technicalSettings;

    private readonly EditTemplateArgs EditTemplateArgs;
    private readonly IAppCatalogTransferService appCatalogTransferService;
    private readonly IApplicationManager applicationManager;
    private readonly IRegistryManager registryManager;
    private readonly IInstallerPipeline installerPipeline;
    private readonly ISettingsManager settingsManager;
    /// <summary>
    /// A new source is created for each install run. Cancel and close cancel it, and its state
    /// after EnqueueAsync returns decides whether the result dialogs are shown.
    /// </summary>
    private CancellationTokenSource cts;

    /// <summary>
    /// Filled by the progress callbacks during an install run and cleared at the start of each run;
    /// their counts are compared with selectedApps once the pipeline finishes.
    /// </summary>
    private readonly List<ImportApplicationViewModel> installedApps = [];
    private readonly List<ImportApplicationViewModel> faultedApps = [];
    /// <summary>
    /// Snapshot of the apps taken for the current install run; CancelForSelectedApps works on this
    /// list, not on the live selection.
    /// </summary>
    private List<ImportApplicationViewModel> selectedApps = [];
    private CollectionViewSource appsViewSource;
    private string searchQuery;
    private ObservableCollection<FilterOption> filters = [];

    private ICommand closeCommand;
    private ICommand saveCommand;
    private ICommand installCommand;
    private ICommand batchSelectionUpdateCommand;
    private ICommand cancelCommand;
    private ICommand retryInstallCommand;
    private ICommand applyFiltersCommand;

    /// <summary>
    /// Only one of these two collections is filled, chosen by EditTemplateArgs.IsExport; the other
    /// keeps its empty initial value.
    /// </summary>
    private AutoNotifyCollection<ImportApplicationViewModel> importedApps = [];
    private AutoNotifyCollection<ExportApplicationViewModel> exportedApps = [];


    /// <summary>
    /// Download and technical settings are read once here, and those snapshots are used for every
    /// install argument built later, including retries.
    /// </summary>
    public EditAppCatalogTemplateViewModel(EditTemplateArgs editTemplateArgs,
                                           IAppCatalogTransferService appCatalogTransferService,
                                           IApplicationManager applicationManager,
                                           IRegistryManager registryManager,
                                           IInstallerPipeline installerPipeline,
                                           ISettingsManager settingsManager)
    {
        this.EditTemplateArgs = editTemplateArgs;
        this.appCatalogTransferService = appCatalogTransferService;
        this.applicationManager = applicationManager;
        this.registryManager = registryManager;
        this.installerPipeline = installerPipeline;
        this.settingsManager = settingsManager;
        this.downloadSettings = settingsManager.GetDownloadSettings();
        this.technicalSettings = settingsManager.GetTechnicalSettings();
        this.Title = string.Format(GetLocalized("Dialogs_EditTemplate_TitleFormat"),
                                   editTemplateArgs.AppCatalogTemplate.Name);
    }

    public string Title { get; }

    public CollectionViewSource AppsViewSource
    {
        get => appsViewSource;
        private set => SetProperty(ref appsViewSource, value);
    }

    public string SearchQuery
    {
        get => searchQuery;
        set
        {
            // SetProperty returns true only when the value actually changes, so setting the same
            // text again does not refilter.
            if (SetProperty(ref searchQuery, value))
            {
                ApplyFiltersCommand.Execute(null);
            }
        }
    }

    public string SearchWatermark => string.Format(GetLocalized("Dialogs_SearchBox_WatermarkFormat"), TotalAppsCount);

    /// <summary>
    /// IsActive is nullable; a null value counts as inactive.
    /// </summary>
    private IEnumerable<FilterOption> ActiveFilters => Filters?.Where(filter => filter.IsActive.GetValueOrDefault()) ?? Array.Empty<FilterOption>();

    public ObservableCollection<FilterOption> Filters
    {
        get => filters;
        private set => SetProperty(ref filters, value);
    }

    /// <summary>
    /// These read the View, not the source, so they count only items that passed OnFilter. Before
    /// OnLoad creates the view source, HasFilteredItems is false and the two counts are null.
    /// </summary>
    public bool HasFilteredItems => (AppsViewSource?.View?.OfType<TemplateApplicationViewModelBase>().Count() ?? 0) > 0;

    public int? SelectedAppsCount => AppsViewSource?.View?.OfType<TemplateApplicationViewModelBase>().Where(app => app.IsSelected.GetValueOrDefault()).Count();

    public int? TotalAppsCount => AppsViewSource?.View?.OfType<TemplateApplicationViewModelBase>().Count();

    public AutoNotifyCollection<ImportApplicationViewModel> ImportedApps
    {
        get => importedApps;
        private set => SetProperty(ref importedApps, value);
    }

    public AutoNotifyCollection<ExportApplicationViewModel> ExportedApps
    {
        get => exportedApps;
        private set => SetProperty(ref exportedApps, value);
    }

    public bool IsExportTemplate => EditTemplateArgs.IsExport;

    /// <summary>
    /// Tri-state for the header checkbox, computed over selectable visible items. With no
    /// selectable items it returns false. With one app true and one null, neither All check holds,
    /// so the result is null, because null fails both GetValueOrDefault and the == false test.
    /// </summary>
    public bool? IsAllAppsSelected
    {
        get
        {
            List<TemplateApplicationViewModelBase> apps = AppsViewSource?.View?.OfType<TemplateApplicationViewModelBase>().Where(app => app.CanSelect).ToList() ?? [];

            if (apps.Count == 0)
            {
                return false;
            }

            if (apps.All(app => app.IsSelected.GetValueOrDefault()))
            {
                return true;
            }

            if (apps.All(a => a.IsSelected == false))
            {
                return false;
            }

            return null;
        }
    }

    public string SelectionLabel
    {
        get
        {
            // A null SelectedAppsCount compares as not greater than zero, so it falls through to
            // the "-" form.
            if (SelectedAppsCount > 0)
            {
                return string.Format(GetLocalized("Dialogs_SelectionLabel_Format"), SelectedAppsCount, TotalAppsCount);
            }

            return string.Format(GetLocalized("Dialogs_SelectionLabel_Format"), "-", TotalAppsCount);
        }
    }

    public ICommand CloseCommand => closeCommand ??= new DelegateCommand(OnCloseCommandExecuted);

    /// <summary>
    /// Save and Install need at least one selected app and no run in progress. Prism's
    /// DelegateCommand re-evaluates only on RaiseCanExecuteChanged, which is why that call appears
    /// after every change that affects selection or IsBusy.
    /// </summary>
    public ICommand SaveCommand => saveCommand ??= new DelegateCommand(OnSaveCommandExecuted, () => HasAnythingSelected() && !IsBusy);

    /// <summary>
    /// The main install passes true so a restore point is attempted; the retry run started from the
    /// result dialog passes false.
    /// </summary>
    public ICommand InstallCommand => installCommand ??= new DelegateCommand(async () => await OnInstallCommandExecuted(true), () => HasAnythingSelected() && !IsBusy);

    public ICommand BatchSelectionUpdateCommand => batchSelectionUpdateCommand ??= new DelegateCommand<bool?>(OnBatchSelectionUpdateCommandExecute);
    public ICommand CancelCommand => cancelCommand ??= new DelegateCommand(OnCancelCommandExecuted);

    /// <summary>
    /// Retry is offered only for import items whose status is Failed, and only while no batch run
    /// is active.
    /// </summary>
    public ICommand RetryInstallCommand => retryInstallCommand ??= new DelegateCommand<TemplateApplicationViewModelBase>(OnRetryInstallCommandExecuted, app => app is ImportApplicationViewModel model && model.Status == InstallationStatus.Failed && !IsBusy);

    public ICommand ApplyFiltersCommand => applyFiltersCommand ??= new DelegateCommand(OnApplyFiltersCommandExecuted, () => !IsBusy);

    /// <summary>
    /// IsBusy is cleared first, the snapshot apps are reset to NotInstalled and cancelled, and the
    /// token is cancelled so the code after EnqueueAsync skips its dialogs.
    /// </summary>
    private void OnCancelCommandExecuted()
    {
        this.IsBusy = false;
        CancelForSelectedApps();
        cts?.Cancel();
    }

    private void OnBatchSelectionUpdateCommandExecute(bool? state)
    {
        // Only selectable items that are visible under the current filter are changed; hidden
        // items keep their selection.
        var apps = AppsViewSource?.View?.OfType<TemplateApplicationViewModelBase>().Where(app => app.CanSelect).ToList() ?? [];

        if (apps.Count == 0)
        {
            return;
        }

        // A null state, as sent by an indeterminate checkbox, leaves everything unchanged.
        if (state.HasValue == false)
        {
            return;
        }

        // The collection handler is detached while items change, so OnCollectionChanged does not
        // run during the loop; the dependent state is raised once afterwards.
        UnsubscribeCollectionEvents();

        foreach (TemplateApplicationViewModelBase app in apps)
        {
            app.IsSelected = state.Value;
        }

        SubscribeCollectionEvents();

        this.RaisePropertyChanged(nameof(IsAllAppsSelected));

        SaveCommand.RaiseCanExecuteChanged();
        InstallCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// For each snapshot app, the status is reset, a 1 ms delay is awaited, then the app's own
    /// cancel command runs. Being async void, the loop carries on after the caller has already
    /// returned.
    /// </summary>
    private async void CancelForSelectedApps()
    {
        if (selectedApps?.Count <= 0)
        {
            return;
        }

        foreach (var app in selectedApps)
        {
            app.Status = InstallationStatus.NotInstalled;
            await Task.Delay(1);
            app.CancelCommand.Execute(null);
        }
    }

    private void OnCloseCommandExecuted()
    {
        // While a run is active, closing asks for confirmation; declining leaves both the dialog
        // and the run going.
        if (IsBusy)
        {
            bool? cancelConfirmation = DialogService.ShowConfirmation(GetLocalized("Dialogs_ImportApps_CancelConfirmation_Message"), "Home Updater");

            if (cancelConfirmation.GetValueOrDefault())
            {
                cts?.Cancel();
                CancelForSelectedApps();
                Close();
            }
        }
        else
        {
            Close();
        }
    }

    private bool HasAnythingSelected()
    {
        // Unlike the counts, this reads SourceCollection, so a selected app hidden by the filter
        // still enables Save and Install.
        var apps = AppsViewSource?.View?.SourceCollection.OfType<TemplateApplicationViewModelBase>().Where(app => app.CanSelect && app.IsSelected.GetValueOrDefault()).ToList();

        if (apps == null)
        {
            apps = new List<TemplateApplicationViewModelBase>();
        }

        return apps.Any(a => a.IsSelected.GetValueOrDefault());
    }

    private void OnApplyFiltersCommandExecuted()
    {
        // Refresh reruns OnFilter for every item. Because the counts and the selection state are
        // read from the view, each is re-raised afterwards.
        AppsViewSource?.View?.Refresh();

        this.RaisePropertyChanged(nameof(SelectedAppsCount));
        this.RaisePropertyChanged(nameof(TotalAppsCount));
        this.RaisePropertyChanged(nameof(HasFilteredItems));
        this.RaisePropertyChanged(nameof(IsAllAppsSelected));
        this.RaisePropertyChanged(nameof(SearchWatermark));
        this.RaisePropertyChanged(nameof(SelectionLabel));
        RetryInstallCommand.RaiseCanExecuteChanged();
        InstallCommand.RaiseCanExecuteChanged();
        SaveCommand.RaiseCanExecuteChanged();
    }

    private async void OnSaveCommandExecuted()
    {
        try
        {
            // SourceCollection is used, so selected apps hidden by the current filter are still
            // saved.
            List<TemplateApplicationViewModelBase> apps = AppsViewSource.View?.SourceCollection.OfType<TemplateApplicationViewModelBase>().Where(app => app.CanSelect && app.IsSelected.GetValueOrDefault()).ToList() ?? [];

            if (IsExportTemplate)
            {
                // The save dialog opens in the folder of the template's current file.
                string folderPath = Path.GetDirectoryName(EditTemplateArgs.FilePath);

                string selectedFilePath =
                    DialogService.ShowSaveDialog(GetFormattedFileName(apps.Count),
                                                 JsonExtension,
                                                 folderPath);

                // An empty or null path means the dialog was dismissed; the template is left
                // unchanged.
                if (string.IsNullOrEmpty(selectedFilePath))
                {
                    return;
                }

                // The export branch writes ShortName as the entry name, while the import branch
                // below writes Name. GetAppsForExport accepts both forms when matching.
                var exportable = new AppCatalogInfo
                {
                    Version = DefaultVersion,
                    Applications = [.. apps.Select(app => new ApplicationInfo
                    {
                        Name = app.ShortName,
                        IsPortable = app.IsPortable,
                        Vendor = app.Vendor,
                        IconUrl = app.IconUrl,
                        Version = app.Version,
                        IsArm = app.IsArmApp
                    })]
                };

                await this.appCatalogTransferService.ExportAsync(selectedFilePath, exportable);

                // Saving to the same path, compared case-insensitively, counts as an edit: name
                // and Id are kept and the revision goes up by one, for example 3 to 4. Any other
                // path creates a new template named after the file, with revision 1 and a new
                // Guid.
                bool isEdit = string.Equals(this.EditTemplateArgs.FilePath, selectedFilePath, StringComparison.OrdinalIgnoreCase);
                var template = this.EditTemplateArgs.AppCatalogTemplate;

                // The template from the arguments is changed in place before it is handed to
                // OnUpdated.
                template.Applications = [.. exportable.Applications];
                template.Name = isEdit ? template.Name : Path.GetFileName(selectedFilePath);
                template.Revision = isEdit ? template.Revision + 1 : 1;
                template.Id = isEdit ? template.Id : Guid.NewGuid();
                template.Modified = DateTime.Now;

                if (isEdit)
                {
                    DialogService.ShowAlert(
                        string.Format(GetLocalized("Dialogs_ExportTemplate_Update_MessageFormat"), template.Name));
                }
                else
                {
                    DialogService.ShowAlert(
                        string.Format(GetLocalized("Dialogs_ExportTemplate_Create_MessageFormat"), template.Name));
                }
                this.EditTemplateArgs.OnUpdated(template);
            }
            else
            {
                // No file is written in import mode; only the template object is updated and
                // returned through OnUpdated.
                var template = this.EditTemplateArgs.AppCatalogTemplate;

                template.Applications = [.. apps.Select(sa => new ApplicationInfo
                {
                    IconUrl = sa.IconUrl,
                    Version = sa.Version,
                    IsPortable = sa.IsPortable,
                    Name = sa.Name,
                    Vendor = sa.Vendor,
                    IsArm = sa.IsArmApp
                })];

                template.Revision++;
                template.Modified = DateTime.Now;
                DialogService.ShowAlert(
                    string.Format(GetLocalized("Dialogs_ImportTemplate_Update_MessageFormat"), template.Name));
                this.EditTemplateArgs.OnUpdated(template);
            }

            Close();
        }
        catch (Exception e)
        {
            // Any exception from export or from the update callback is shown and the dialog stays
            // open, because Close was skipped.
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToSaveTemplate_MessageFormat"), EditTemplateArgs.AppCatalogTemplate.Id, e.Message));
        }
    }

    /// <summary>
    /// Zero or one app gives "Home-Updater-App-List-1-App.json"; five apps give
    /// "Home-Updater-App-List-5-Apps.json".
    /// </summary>
    private static string GetFormattedFileName(int totalApps)
    {
        if (totalApps <= 1)
        {
            return string.Format("Home-Updater-App-List-{0}.json", "1-App");
        }
        return string.Format("Home-Updater-App-List-{0}.json", $"{totalApps}-Apps");
    }

    /// <summary>
    /// Run order: set busy, clear the tallies, detach the collection handler, create a new token,
    /// snapshot the selection, optionally create a restore point, build and enqueue the args, then
    /// compare the tallies. The finally block always clears busy and re-attaches the handler.
    /// </summary>
    private async Task OnInstallCommandExecuted(bool createRestorePoint)
    {
        try
        {
            this.IsBusy = true;
            this.installedApps.Clear();
            this.faultedApps.Clear();
            // Status changes during the run would otherwise raise a full recount each time; the
            // handler is attached again in finally.
            ImportedApps.CollectionChanged -= this.OnCollectionChanged;
            cts = new CancellationTokenSource();

            // Only ImportApplicationViewModel items are taken, so in export mode this list is
            // empty. SourceCollection is read, so selected apps hidden by the filter are installed
            // too.
            selectedApps = AppsViewSource
                          .View?
                          .SourceCollection
                          .OfType<ImportApplicationViewModel>()
                          .Where(app => app.CanSelect && app.IsSelected.GetValueOrDefault())
                         .ToList()
                         ?? [];

            if (createRestorePoint)
            {
                await TryCreateRestorePointWhenEnabledAsync("Batch Install", this.cts.Token);
            }

            // Each app gets a new cancellation token before its arguments are built. ToArray runs
            // this for every app before anything is enqueued.
            var appInstallCommandArgs = selectedApps.Select(sa =>
                                                                    {
                                                                        sa.GenerateCancelationToken();
                                                                        return sa.GenerateInstallCommandArgs(this.technicalSettings, this.downloadSettings, GetProgress(sa), false, false);
                                                                    })
                                                    .ToArray();

            await this.installerPipeline.EnqueueAsync(appInstallCommandArgs);

            // Example: 5 selected and all 5 installed means ImportCompleted is published, an alert
            // shown and the dialog closed. With 3 installed and 2 failed, the confirmation shows
            // 3, 2 and 5; accepting reruns the install on the current selection without a restore
            // point.
            if (cts.IsCancellationRequested == false)
            {
                if (selectedApps.Count == installedApps.Count)
                {
                    EventAggregator.GetEvent<ImportCompleted>().Publish(new ImportCompleted());
                    DialogService.ShowAlert(string.Format(GetLocalized("Dialogs_ImportTemplate_SuccessfullyInstalled_MessageFormat"),
                                                          this.selectedApps.Count,
                                                          this.installedApps.Count));
                    Close();
                }
                else
                {
                    bool? retry = DialogService.ShowConfirmation(string.Format(GetLocalized("Dialogs_ImportTemplate_RetryInstallation_ConfirmationMessageFormat"),
                                                                              this.installedApps.Count,
                                                                              this.faultedApps.Count,
                                                                              this.selectedApps.Count),
                                                                 "Home Updater");
                    if (retry == true)
                    {
                        await OnInstallCommandExecuted(false);
                    }
                    else
                    {
                        EventAggregator.GetEvent<ImportCompleted>().Publish(new ImportCompleted());
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Errors are shown as an alert, and the finally block still clears IsBusy and restores
            // the handler.
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToInstallApps_MessageFormat"), e.Message));
        }
        finally
        {
            this.IsBusy = false;
            // Removed first: an awaited retry run has already attached it again.
            ImportedApps.CollectionChanged -= this.OnCollectionChanged;
            ImportedApps.CollectionChanged += this.OnCollectionChanged;
            ApplyFiltersCommand.RaiseCanExecuteChanged();
        }
    }
    /// <summary>
    /// Builds one reporter per app that turns pipeline status into the app's displayed state and
    /// updates the run tallies. Progress&lt;T&gt; runs its callbacks on the synchronization context
    /// captured when it is constructed.
    /// </summary>
    private Progress<(InstallationStatus InstallStatus, ProgressArgs Progress)> GetProgress(ImportApplicationViewModel model)
    {
        return new Progress<(InstallationStatus InstallStatus, ProgressArgs Progress)>(p =>
                                                                                            {
                                                                                                switch (p.InstallStatus)
                                                                                                {
                                                                                                    case InstallationStatus.Installing:
                                                                                                        // Installing is shown without progress values; only
                                                                                                        // the download and pending states pass on the
                                                                                                        // reported progress.
                                                                                                        model.SetProgress(InstallationStatus.Installing, ProgressArgs.Empty());
                                                                                                        break;

                                                                                                    case InstallationStatus.Downloading:
                                                                                                        model.SetProgress(InstallationStatus.Downloading, p.Progress);
                                                                                                        break;

                                                                                                    case InstallationStatus.Pending:
                                                                                                        model.SetProgress(InstallationStatus.Pending, p.Progress);
                                                                                                        break;

                                                                                                    case InstallationStatus.Failed:
                                                                                                        {
                                                                                                            // Failed apps are added to the tally used for the
                                                                                                            // retry prompt, and the retry command is
                                                                                                            // re-evaluated so its button can turn on.
                                                                                                            faultedApps.Add(model);
                                                                                                            model.SetProgress(InstallationStatus.Failed, ProgressArgs.Empty());
                                                                                                            RetryInstallCommand.RaiseCanExecuteChanged();
                                                                                                        }
                                                                                                        break;

                                                                                                    case InstallationStatus.Cancelled:
                                                                                                        {
                                                                                                            // A cancelled app is shown as NotInstalled rather
                                                                                                            // than Cancelled.
                                                                                                            model.SetProgress(InstallationStatus.NotInstalled, ProgressArgs.Empty());
                                                                                                        }
                                                                                                        break;
                                                                                                    case InstallationStatus.Downloaded:
                                                                                                    case InstallationStatus.Installed:
                                                                                                    case InstallationStatus.Extracting:
                                                                                                        // Downloaded, Installed and Extracting all end in a
                                                                                                        // registry check. Only a confirmed install notifies
                                                                                                        // the application manager, counts toward
                                                                                                        // installedApps and is shown as Installed; otherwise
                                                                                                        // the app reverts to NotInstalled.
                                                                                                        if (ModelHelper.VerifyApplicationInstalled(registryManager, model))
                                                                                                        {
                                                                                                            applicationManager.HandleAppInstall(model.AppModel);
                                                                                                            this.installedApps.Add(model);
                                                                                                            model.SetProgress(InstallationStatus.Installed, ProgressArgs.Empty());
                                                                                                        }
                                                                                                        else if (ModelHelper.VerifyApplicationInstalled(registryManager, model) == false)
                                                                                                        {
                                                                                                            model.SetProgress(InstallationStatus.NotInstalled, ProgressArgs.Empty());
                                                                                                        }
                                                                                                        break;
                                                                                                }
                                                                                            });
    }

    /// <summary>
    /// Retries a single app. It is enqueued without awaiting and without setting IsBusy, so no
    /// tally comparison or result dialog follows. CanExecute has already limited the argument to
    /// import items.
    /// </summary>
    private void OnRetryInstallCommandExecuted(TemplateApplicationViewModelBase model)
    {
        model.GenerateCancelationToken();
        var args = model.GenerateInstallCommandArgs(this.technicalSettings, this.downloadSettings, GetProgress(model as ImportApplicationViewModel), false, false);
        installerPipeline.Enqueue(args);
    }

    /// <summary>
    /// Any change to the bound collection recomputes every derived count and label and re-evaluates
    /// Save and Install.
    /// </summary>
    private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        this.RaisePropertyChanged(nameof(TotalAppsCount));
        this.RaisePropertyChanged(nameof(IsAllAppsSelected));
        this.RaisePropertyChanged(nameof(SelectedAppsCount));
        this.RaisePropertyChanged(nameof(SearchWatermark));
        this.RaisePropertyChanged(nameof(SelectionLabel));

        SaveCommand.RaiseCanExecuteChanged();
        InstallCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Type options are checked first, then the item's category must be among the active
    /// categories, then the search text. "All Apps", or no active type, skips the type checks.
    /// Example: type "Portable Apps", category Tools active, query "zip": a portable Tools app
    /// named "ZipTool" is accepted.
    /// </summary>
    private void OnFilter(object sender, FilterEventArgs e)
    {
        var isMatch = true;
        var item = e.Item as TemplateApplicationViewModelBase;

        string filterType = ActiveFilters?.FirstOrDefault(s => s.Type == FilterType.Type)?.Option
                                              ?? string.Empty;

        var categoryFilters = ActiveFilters?.Where(s => s.Type == FilterType.Category).Select(s => s.Option) ?? Array.Empty<string>();

        if (string.Equals("Currently Enabled Apps", filterType) && (item.IsSelected == false || item.CanSelect == false))
        {
            e.Accepted = false;
            return;
        }
        if (string.Equals("ARM-based Apps", filterType) && item.IsArmApp == false)
        {
            e.Accepted = false;
            return;
        }
        else if (string.Equals("My Apps", filterType) && item.IsInstalled == false)
        {
            e.Accepted = false;
            return;
        }
        else if (string.Equals("Non-portable Apps", filterType) && item.IsPortable)
        {
            e.Accepted = false;
            return;
        }
        else if (string.Equals("Portable Apps", filterType) && item.IsPortable == false)
        {
            e.Accepted = false;
            return;
        }
        else if (categoryFilters.Contains(item.Category) == false)
        {
            e.Accepted = false;
            return;
        }

        if (string.IsNullOrWhiteSpace(SearchQuery) == false)
        {
            string name = item?.Name ?? string.Empty;

            // Both sides are upper-cased with the invariant culture, so the match is a
            // case-insensitive substring test.
            if (name.ToUpperInvariant().Contains(SearchQuery.ToUpperInvariant()) == false)
            {
                isMatch = false;
            }
        }

        e.Accepted = isMatch;
    }

    /// <summary>
    /// Builds the options only once; later calls return early because Filters already holds items.
    /// "All Apps" starts active, the ARM option appears only when some app is ARM-based, and every
    /// category starts active.
    /// </summary>
    private void InitializeFilters(IEnumerable<string> categories, bool hasArm)
    {
        if (Filters?.Any() == true)
        {
            return;
        }

        List<FilterOption> options =
        [
            new FilterOption
            {
                Option = "All Apps",
                Type = FilterType.Type,
                IsActive = true,
            },
            new FilterOption
            {
                Option = "My Apps",
                Type = FilterType.Type,
            },
            new FilterOption
            {
                Option = "Currently Enabled Apps",
                Type = FilterType.Type,
            },
            new FilterOption
            {
                Option = "Non-portable Apps",
                Type = FilterType.Type
            },
            new FilterOption
            {
                Option = "Portable Apps",
                Type = FilterType.Type,
            },
       ];

        if (hasArm)
        {
            options.Add(new FilterOption
            {
                Option = "ARM-based Apps",
                Type = FilterType.Type,
            });
        }

        // Categories are de-duplicated and sorted: ["Tools", "Media", "Tools"] gives Media, then
        // Tools.
        options.AddRange(categories.Distinct().OrderBy(c => c).Select(category => new FilterOption
        {
            Option = category,
            Type = FilterType.Category,
            IsActive = true,
        }));

        Filters = new ObservableCollection<FilterOption>(options);
    }

    /// <summary>
    /// Install and Save are re-evaluated on every IsBusy change, including the reset when a run
    /// ends or is cancelled.
    /// </summary>
    protected override void OnIsBusyChanged()
    {
        base.OnIsBusyChanged();

        this.InstallCommand.RaiseCanExecuteChanged();
        this.SaveCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Detaching first keeps a repeated load from leaving a second handler on the old collection.
    /// Each branch builds the list, then the filters, then subscribes, then creates the view
    /// source.
    /// </summary>
    protected override void OnLoad()
    {
        this.UnsubscribeCollectionEvents();

        if (this.EditTemplateArgs.IsExport)
        {
            this.ExportedApps = GetAppsForExport(this.EditTemplateArgs).OrderBy(x => x.Name).ToAutoNotifyCollection();
            this.InitializeFilters(this.ExportedApps.Select(ia => ia.Category), this.ExportedApps.Any(ea => ea.IsArmApp));
            this.SubscribeCollectionEvents();
            // With live filtering off, property changes on items do not refilter them; the view is
            // refiltered only by Refresh through ApplyFiltersCommand.
            this.AppsViewSource = new CollectionViewSource { Source = this.ExportedApps, IsLiveFilteringRequested = false };
        }
        else
        {
            this.ImportedApps = GetAppsForImport(this.EditTemplateArgs).OrderBy(x => x.Name).ToAutoNotifyCollection();
            this.InitializeFilters(this.ImportedApps.Select(ia => ia.Category), this.ImportedApps.Any(ea => ea.IsArmApp));
            this.SubscribeCollectionEvents();
            this.AppsViewSource = new CollectionViewSource { Source = this.ImportedApps, IsLiveFilteringRequested = false };
        }


        // The filter is attached after the source is set, and the view-derived properties are then
        // raised so bindings read the new view.
        this.AppsViewSource.Filter += OnFilter;
        this.RaisePropertyChanged(nameof(TotalAppsCount));
        this.RaisePropertyChanged(nameof(HasFilteredItems));
        this.RaisePropertyChanged(nameof(IsAllAppsSelected));
        this.RaisePropertyChanged(nameof(IsExportTemplate));
        this.RaisePropertyChanged(nameof(SelectedAppsCount));
        this.RaisePropertyChanged(nameof(SearchWatermark));
        this.RaisePropertyChanged(nameof(SelectionLabel));

        SaveCommand?.RaiseCanExecuteChanged();
        InstallCommand?.RaiseCanExecuteChanged();
    }

    private List<ExportApplicationViewModel> GetAppsForExport(EditTemplateArgs args)
    {
        // Both modes take their app data from the application manager's "App Library" set.
        var available = this.applicationManager.GetApps("App Library");

        // Templates hold full names (catalog export) or short names (template save), so both are matched.
        List<ApplicationInfo> templateApps = args.AppCatalogTemplate.Applications.ToList();

        // Every library app is listed. It starts selected when a template entry matches its full
        // or short name and has the same portability. Only LibraryApplicationViewModel items can
        // report Installed; any other type counts as not installed.
        IEnumerable<ExportApplicationViewModel> models = available.Select(a => new ExportApplicationViewModel
        {
            ExecutableUrl = a.ExecutableUrl,
            IconUrl = a.IconUrl,
            Name = a.Name,
            Vendor = a.Vendor,
            Version = a.Version,
            IsPortable = a.IsPortable,
            IsSelected = templateApps.Any(e => (e.Name == a.Name || e.Name == a.ShortName) && e.IsPortable == a.IsPortable),
            IsInstalled = (a as LibraryApplicationViewModel)?.Status == InstallationStatus.Installed,
            IsArmApp = a.IsArmApp,
            Category = a.Category
        });

        return models.OrderBy(a => a.Name).ToList();
    }

    private List<ImportApplicationViewModel> GetAppsForImport(EditTemplateArgs args)
    {
        IEnumerable<ApplicationViewModelBase> available = this.applicationManager.GetApps("App Library");
        var apps = new List<ImportApplicationViewModel>();

        // One row is made per template entry, matched or not. An unmatched entry is marked
        // unavailable, with category "Other", status Unknown and the template's own version.
        foreach (ApplicationInfo app in this.EditTemplateArgs.AppCatalogTemplate.Applications)
        {
            // Matching uses an ordinal, case-sensitive comparison with ShortName plus equal
            // portability, and the first hit wins. A match that is not a
            // LibraryApplicationViewModel becomes null, so it is treated as unmatched.
            var application = available.FirstOrDefault(a => string.Equals(a.ShortName, app.Name) && a.IsPortable == app.IsPortable) as LibraryApplicationViewModel;
            apps.Add(new ImportApplicationViewModel
            {
                IsAvailable = application != null,
                Name = app.Name,
                IconUrl = app.IconUrl,
                ExecutableUrl = application?.ExecutableUrl,
                Vendor = app.Vendor,
                InstallArgs = application?.InstallArgs,
                InstallUrl = application?.InstallUrl,
                VelverenInternalName = application?.VelverenInternalName,
                Version = application?.Version ?? app.Version,
                Category = application?.Category ?? "Other",
                Status = application?.Status ?? InstallationStatus.Unknown,
                IsSelected = application?.Status is InstallationStatus.NotInstalled or InstallationStatus.Failed ? true : null,
                AppModel = application?.AppModel,
                IsInstalled = application?.Status == InstallationStatus.Installed,
                IsPortable = app.IsPortable,
                IsArmApp = app.IsArm
            });
        }

        return apps;
    }

    /// <summary>
    /// Detaches from whichever collection the current mode uses, chosen from IsExport; it returns
    /// early only when both collections are null.
    /// </summary>
    private void UnsubscribeCollectionEvents()
    {
        if (ImportedApps == null && ExportedApps == null)
        {
            return;
        }
        if (this.EditTemplateArgs.IsExport)
        {
            this.ExportedApps.CollectionChanged -= this.OnCollectionChanged;
        }
        else
        {
            this.ImportedApps.CollectionChanged -= this.OnCollectionChanged;
        }
    }

    /// <summary>
    /// Mirror of UnsubscribeCollectionEvents; the two calls must stay paired so the handler is
    /// never attached twice to the same collection.
    /// </summary>
    private void SubscribeCollectionEvents()
    {
        if (ImportedApps == null && ExportedApps == null)
        {
            return;
        }
        if (this.EditTemplateArgs.IsExport)
        {
            this.ExportedApps.CollectionChanged += this.OnCollectionChanged;
        }
        else
        {
            this.ImportedApps.CollectionChanged += OnCollectionChanged;
        }
    }
}
