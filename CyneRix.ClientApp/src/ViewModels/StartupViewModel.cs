/*
 * Shows the machine's startup objects, which can be filtered, sorted, selected, enabled, disabled
 * and deleted singly or in batches. OnLoad asks IStartupManager for the objects, wraps each in a
 * StartupObjectViewModel, and keeps them in StartupItems. A CollectionViewSource over that
 * collection runs OnFilter, and every count, label and batch can-execute check reads the filtered
 * view rather than the raw collection. Each state change goes through UpdateObjectStateAsync and
 * then re-raises the derived properties and command can-execute states. IsBusy blocks the per-item
 * and batch commands while a batch runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using CyneRix.ClientApp.Common;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Popups;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using Prism.Commands;

namespace CyneRix.ClientApp.ViewModels;

public partial class StartupViewModel : BaseViewModel
{
    private readonly IStartupManager startupManager;
    /// <summary>
    /// Wraps StartupItems and applies OnFilter; it is rebuilt on every load, so handlers must be
    /// detached from the old instance before a reload.
    /// </summary>
    private CollectionViewSource? itemsViewSource;
    /// <summary>
    /// Source collection that owns the item view models; deletions remove items here, and the view
    /// follows.
    /// </summary>
    private AutoNotifyCollection<StartupObjectViewModel>? startupItems;
    private string? filterQuery;
    /// <summary>
    /// Type options and category toggles that drive OnFilter; the constructor fills it.
    /// </summary>
    private ObservableCollection<FilterOption> filters = new();

    private ICommand? filterCommand;
    private ICommand? enableCommand;
    private ICommand? disableCommand;
    private ICommand? deleteCommand;
    private ICommand? batchEnableCommand;
    private ICommand? batchDisableCommand;
    private ICommand? batchDeleteCommand;
    private ICommand? batchSelectionUpdateCommand;
    private ICommand? refreshCommand;
    private ICommand? openRegEntryCommand;
    private ICommand? openLocationCommand;

    public CollectionViewSource? ItemsViewSource
    {
        get => itemsViewSource;
        private set => SetProperty(ref itemsViewSource, value);
    }

    public AutoNotifyCollection<StartupObjectViewModel>? StartupItems
    {
        get => startupItems;
        private set => SetProperty(ref startupItems, value);
    }

    public string? FilterQuery
    {
        get => filterQuery;
        set
        {
            // SetProperty reports whether the value changed, so retyping the same text does not
            // refilter the view.
            if (SetProperty(ref filterQuery, value))
            {
                FilterCommand.Execute(null);
            }
        }
    }

    /// <summary>
    /// Options whose IsActive is null or false are dropped, so only switched-on options reach
    /// OnFilter.
    /// </summary>
    private IEnumerable<FilterOption> ActiveFilters => Filters?.Where(filter => filter.IsActive == true) ?? Array.Empty<FilterOption>();

    public ObservableCollection<FilterOption> Filters
    {
        get => filters;
        private set => SetProperty(ref filters, value);
    }

    /// <summary>
    /// TotalItemsCount counts the filtered view, so the watermark shows how many items currently
    /// pass the filters, not how many were loaded.
    /// </summary>
    public string SearchWatermark => string.Format(GetLocalized("StartupView_SearchBox_WtermarkFormat"), TotalItemsCount);

    /// <summary>
    /// With 0 selected this picks the no-selection text, with 1 the single text, and with 3 it
    /// formats the multiple text with 3.
    /// </summary>
    public string SelectedItemsLabel
        => SelectedItemsCount == 0
            ? GetLocalized("StartupView_NoSelection_Label")
            : (SelectedItemsCount == 1
                ? GetLocalized("StartupView_SingleSelection_Label")
                : string.Format(GetLocalized("StartupView_MultipleSelection_LabelFormat"), SelectedItemsCount));

    /// <summary>
    /// Before a view exists this reports true, so an empty-result message is not shown while
    /// nothing has loaded yet.
    /// </summary>
    public bool HasFilteredItems => ItemsViewSource?.View != null ? ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.Count() > 0 : true;

    /// <summary>
    /// Drives a three-state select-all box: true when every visible item is selected, false when
    /// none are or the view is empty, and null when the selection is mixed.
    /// </summary>
    public bool? IsAllItemsSelected
    {
        get
        {
            var items = ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.ToList() ?? new();

            if (items != null && !items.Any())
            {
                return false;
            }

            if (items.All(a => a.IsSelected))
            {
                return true;
            }

            if (items.All(a => !a.IsSelected))
            {
                return false;
            }

            return default;
        }
    }

    /// <summary>
    /// Both counts cover only items that pass OnFilter, because they enumerate the view and not
    /// StartupItems.
    /// </summary>
    public int TotalItemsCount => ItemsViewSource?.View != null ? ItemsViewSource!.View.OfType<StartupObjectViewModel>()?.Count() ?? 0 : 0;

    public int SelectedItemsCount => ItemsViewSource?.View != null ? ItemsViewSource!.View.OfType<StartupObjectViewModel>()?.Count(x => x.IsSelected) ?? 0 : 0;


    public StartupViewModel(IStartupManager startupManager)
    {
        this.startupManager = startupManager;

        // The first Type option is the only one active at the start, so every type is shown;
        // system items stay hidden until "Show System Items" is switched on.
        this.Filters = new() {
            new FilterOption
            {
                Type = FilterType.Type,
                Option = "All Categories",
                IsActive = true,
            },
            new FilterOption
            {
                Type = FilterType.Type,
                Option = "Applications",
            },
            new FilterOption
            {
                Type = FilterType.Type,
                Option = "Scheduled Tasks",
            },
            new FilterOption
            {
                Type = FilterType.Type,
                Option = "Windows Services",
            },
            new FilterOption
            {
                Type = FilterType.Type,
                Option = "Startup",
            },
            new FilterOption
            {
                Type = FilterType.Category,
                Option = "Show System Items",
            },
            new FilterOption
            {
                Type = FilterType.Category,
                Option = "Hide Microsoft Items",
            }
        };

        // Localized labels are re-raised through OnLocalizationChanged when the language changes.
        this.EventAggregator.GetEvent<LocalizationChanged>().Subscribe(OnLocalizationChanged);
    }

    /// <summary>
    /// Each command is created on first access and cached through ??=, so bindings and
    /// RaiseCanExecuteChanged calls all use the same instance.
    /// </summary>
    public ICommand FilterCommand => filterCommand ??= new DelegateCommand(OnFilterCommandExecuted);

    /// <summary>
    /// Refresh runs OnFilter again for every item, and the counts, labels and batch can-execute
    /// states are derived from the view, so they are re-raised after it.
    /// </summary>
    private void OnFilterCommandExecuted()
    {
        this.ItemsViewSource?.View?.Refresh();

        RaisePropertyChanged(nameof(TotalItemsCount));
        RaisePropertyChanged(nameof(SelectedItemsCount));
        RaisePropertyChanged(nameof(SelectedItemsLabel));
        RaisePropertyChanged(nameof(IsAllItemsSelected));
        RaisePropertyChanged(nameof(SearchWatermark));
        RaisePropertyChanged(nameof(HasFilteredItems));

        BatchEnableCommand.RaiseCanExecuteChanged();
        BatchDisableCommand.RaiseCanExecuteChanged();
        BatchDeleteCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Per-item commands refuse a null item and are disabled while a batch holds IsBusy.
    /// </summary>
    public ICommand EnableCommand => enableCommand ??= new DelegateCommand<StartupObjectViewModel>(OnEnableCommandExecuted, item => item is not null && !IsBusy);

    public ICommand DisableCommand => disableCommand ??= new DelegateCommand<StartupObjectViewModel>(OnDisableCommandExecuted, item => item is not null && !IsBusy);

    /// <summary>
    /// Deletion also needs CanRemove on the item.
    /// </summary>
    public ICommand DeleteCommand => deleteCommand ??= new DelegateCommand<StartupObjectViewModel>(OnDeleteCommandExecuted, item => item?.CanRemove == true && !IsBusy);

    public ICommand BatchEnableCommand => batchEnableCommand ??= new DelegateCommand(OnBatchEnableCommandExecuted, CanBatchEnableCommandExecute);

    public ICommand BatchDisableCommand => batchDisableCommand ??= new DelegateCommand(OnBatchDisableCommandExecuted, CanBatchDisableCommandExecute);

    public ICommand BatchDeleteCommand => batchDeleteCommand ??= new DelegateCommand(OnBatchDeleteCommandExecuted, CanBatchDeleteCommandExecute);

    public ICommand BatchSelectionUpdateCommand => batchSelectionUpdateCommand ??= new DelegateCommand<bool?>(OnBatchSelectionUpdateCommandExecuted);

    public ICommand RefreshCommand => refreshCommand ??= new DelegateCommand(OnRefreshCommandExecuted);

    /// <summary>
    /// Scheduled tasks need no registry path because they open in the Task Scheduler console
    /// instead of the registry editor.
    /// </summary>
    public ICommand OpenRegEntryCommand => openRegEntryCommand ??= new DelegateCommand<StartupObjectViewModel>(OnOpenRegEntryCommandExecuted, item => item is not null && !IsBusy && (!string.IsNullOrEmpty(item.RegistryPath) || item.Type == StartupObjectType.Task));

    /// <summary>
    /// Checks the file on disk each time can-execute is queried, so the command is disabled for
    /// items whose executable is missing.
    /// </summary>
    public ICommand OpenLocationCommand => openLocationCommand ??= new DelegateCommand<StartupObjectViewModel>(OnOpenLocationCommandExecuted, item => item is not null && !IsBusy && File.Exists(item.FileWithoutArgs));

    /// <summary>
    /// Each batch check is true only when at least one selected, visible item would actually change
    /// state, and no batch is running.
    /// </summary>
    private bool CanBatchEnableCommandExecute()
    {
        return (ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.Any(x => x.IsSelected && !x.IsEnabled) ?? false) && !IsBusy;
    }

    private bool CanBatchDisableCommandExecute()
    {
        return (ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.Any(x => x.IsSelected && x.IsEnabled) ?? false) && !IsBusy;
    }

    private bool CanBatchDeleteCommandExecute()
    {
        return (ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.Any(x => x.IsSelected && x.CanRemove) ?? false) && !IsBusy;
    }

    private void OnOpenRegEntryCommandExecuted(StartupObjectViewModel model)
    {
        try
        {
            // Tasks open the Task Scheduler snap-in; other items open the registry editor at their
            // registry path.
            if (model.Type == StartupObjectType.Task)
            {
                Process.Start("mmc.exe", "taskschd.msc");
            }
            else if (!string.IsNullOrEmpty(model.RegistryPath))
            {
                // The registry editor opens at the key stored in LastKey when it starts, so
                // running instances are closed before the value is written.
                EnsureRegEditorClosed();

                // CreateSubKey opens the key, or creates it if missing, with write access so
                // LastKey can be set.
                using var registryKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit", true);
                registryKey!.SetValue("LastKey", model.RegistryPath, RegistryValueKind.String);

                Process.Start("regedit.exe");
            }
        }
        catch (Exception e)
        {
            DialogService.ShowAlert($"Failed to open image for {model.Name} due to an error:\n{e.Message}");
        }
    }

    private void OnOpenLocationCommandExecuted(StartupObjectViewModel model)
    {
        try
        {
            // Only an existing directory is opened; otherwise nothing happens and no message is
            // shown.
            string? folderPath = Path.GetDirectoryName(model.FileWithoutArgs);

            if (Directory.Exists(folderPath))
            {
                Process.Start("explorer.exe", folderPath);
            }
        }
        catch (Exception e)
        {
            DialogService.ShowAlert($"Failed to open location for {model.Name} due to an error:\n{e.Message}");
        }
    }

    /// <summary>
    /// Kills every running regedit process and waits for each one to exit before returning.
    /// </summary>
    private static void EnsureRegEditorClosed()
    {
        foreach (var process in Process.GetProcessesByName("regedit"))
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// Being async void, nothing awaits this handler, so every failure has to be caught inside it.
    /// </summary>
    private async void OnDeleteCommandExecuted(StartupObjectViewModel model)
    {
        try
        {
            // Nothing changes unless the user confirms; cancelling just falls through to
            // refreshing command states.
            var confirmation = DialogService.ShowConfirmation<ConfirmationPopup>(ConfirmationArgs.StartupManagerSingleSelectionArgs);

            if (confirmation is true)
            {
                Logger.LogInfo($"[{model.Name}]: Attempt to delete startup object.");
                model.SetBusy();

                bool result = await startupManager.UpdateObjectStateAsync(model.StartupObject, StartupStateAction.Remove);

                // A false result from the manager is turned into an exception, so it takes the
                // same rollback and alert path as a thrown error.
                if (!result)
                {
                    throw new Exception("Failed to delete startup object due to system error.");
                }

                // The item is removed only after the system removal succeeds; if it is not found
                // in the list, the exception also goes to the catch block.
                RemoveStartupObject(model);
                RaisePropertyChanged(nameof(IsAllItemsSelected));
                RaisePropertyChanged(nameof(TotalItemsCount));
                RaisePropertyChanged(nameof(SearchWatermark));
                RaisePropertyChanged(nameof(HasFilteredItems));

                Logger.LogInfo($"[{model.Name}] Startup object has been deleted.");
            }
        }
        catch (Exception e)
        {
            // Applies the item's current State again through UpdateState on failure.
            model.UpdateState(model.State);
            HandleException(e, model.Name);
        }
        finally
        {
            // Runs on success, failure and cancel alike, so button states match the item again.
            RaiseCommandExecuteChanges();
        }
    }

    /// <summary>
    /// Deletes the selected, removable items that pass the current filters, one after another, and
    /// reports all failures together in one alert.
    /// </summary>
    private async void OnBatchDeleteCommandExecuted()
    {
        try
        {
            // ToList takes a snapshot, so removing items from StartupItems inside the loop does
            // not change the sequence being iterated.
            var items = ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.Where(x => x.IsSelected && x.CanRemove)?.ToList() ?? new List<StartupObjectViewModel>();

            if (items == null || !items.Any())
            {
                return;
            }

            var confirmation = DialogService.ShowConfirmation<ConfirmationPopup>(ConfirmationArgs.StartupManagerMultipleSelectionArgs);

            if (confirmation != true)
            {
                return;
            }

            // Setting IsBusy disables every command whose can-execute checks it until the finally
            // block clears it.
            IsBusy = true;
            List<string> errors = new();

            foreach (var item in items)
            {
                // The state is captured before SetBusy so that a failed item can be put back to
                // the state it had before the attempt.
                var state = item.State;

                try
                {
                    Logger.LogInfo($"[{item.Name}]: Attempt to delete startup object.");
                    item.SetBusy();

                    bool result = await startupManager.UpdateObjectStateAsync(item.StartupObject, StartupStateAction.Remove);

                    if (!result)
                    {
                        throw new Exception("Failed to delete startup object due to system error.");
                    }

                    RemoveStartupObject(item);

                    Logger.LogInfo($"[{item.Name}] Startup object has been deleted.");
                }
                catch (Exception e)
                {
                    item.UpdateState(state);
                    // Per-item failures are logged without a dialog and their names collected; for
                    // example, if 1 of 3 items fails, the user sees one alert naming that item.
                    HandleException(e, item.Name, showDialog: false);

                    errors.Add(item.Name);
                }
            }

            // Raised once after the loop instead of per item, since removals change the counts
            // only once for the whole batch.
            RaisePropertyChanged(nameof(IsAllItemsSelected));
            RaisePropertyChanged(nameof(TotalItemsCount));
            RaisePropertyChanged(nameof(SearchWatermark));
            RaisePropertyChanged(nameof(HasFilteredItems));

            if (errors.Any())
            {
                // Goes to the outer catch, which logs the error and shows the single alert listing
                // the failed names.
                throw new InvalidOperationException($"An error occured during deleting startup objects:\n{string.Join("\n", errors)}");
            }
        }
        catch (Exception e)
        {
            HandleException(e);
        }
        finally
        {
            IsBusy = false;
            RaiseCommandExecuteChanges();
        }
    }

    /// <summary>
    /// Finds the item with == and removes it; an item missing from the list is reported as an error
    /// rather than ignored.
    /// </summary>
    private void RemoveStartupObject(StartupObjectViewModel model)
    {
        var item = StartupItems!.FirstOrDefault(s => s == model);

        if (item is not null)
        {
            _ = StartupItems!.Remove(item);
        }
        else
        {
            throw new InvalidOperationException($"Startup object {model.Name} was not found in the list.");
        }
    }

    private async void OnDisableCommandExecuted(StartupObjectViewModel model)
    {
        try
        {
            if (model is not null)
            {
                Logger.LogInfo($"[{model.Name}]: Attempt to disable startup object.");
                model.SetBusy();

                bool result = await startupManager.UpdateObjectStateAsync(model.StartupObject, StartupStateAction.Disable);

                if (!result)
                {
                    throw new Exception("Failed to disable startup object due to system error.");
                }

                // The new state is set only after the manager reports success.
                model.UpdateState(StartupObjectState.Disabled);

                Logger.LogInfo($"[{model.Name}] Startup object has been disabled.");
            }
        }
        catch (Exception e)
        {
            // On failure the item is set back to Enabled, the state it needed to have for this
            // command.
            model.UpdateState(StartupObjectState.Enabled);
            HandleException(e, model.Name);
        }
        finally
        {
            RaiseCommandExecuteChanges();
        }
    }

    /// <summary>
    /// Disables the selected, enabled items that pass the current filters, one after another,
    /// without asking for confirmation; failures are collected as in the batch delete.
    /// </summary>
    private async void OnBatchDisableCommandExecuted()
    {
        try
        {
            var items = ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.Where(x => x.IsSelected && x.IsEnabled)?.ToList() ?? new List<StartupObjectViewModel>();

            if (items == null || !items.Any())
            {
                return;
            }

            IsBusy = true;
            List<string> errors = new();

            foreach (var item in items)
            {
                try
                {
                    Logger.LogInfo($"[{item.Name}]: Attempt to disable startup object.");
                    item.SetBusy();

                    bool result = await startupManager.UpdateObjectStateAsync(item.StartupObject, StartupStateAction.Disable);

                    if (!result)
                    {
                        throw new Exception("Failed to disable startup object due to system error.");
                    }

                    item.UpdateState(StartupObjectState.Disabled);

                    Logger.LogInfo($"[{item.Name}] Startup object has been disabled.");
                }
                catch (Exception e)
                {
                    // Put back to Enabled, since only enabled items were picked for this batch.
                    item.UpdateState(StartupObjectState.Enabled);
                    HandleException(e, item.Name, showDialog: false);

                    errors.Add(item.Name);
                }
            }

            if (errors.Any())
            {
                throw new InvalidOperationException($"An error occured during disabling startup objects:\n{string.Join("\n", errors)}");
            }
        }
        catch (Exception e)
        {
            HandleException(e);
        }
        finally
        {
            IsBusy = false;
            RaiseCommandExecuteChanges();
        }
    }

    private async void OnEnableCommandExecuted(StartupObjectViewModel model)
    {
        try
        {
            if (model is not null)
            {
                Logger.LogInfo($"[{model.Name}]: Attempt to enable startup object.");
                model.SetBusy();

                bool result = await startupManager.UpdateObjectStateAsync(model.StartupObject, StartupStateAction.Enable);

                if (!result)
                {
                    throw new Exception("Failed to enable startup object due to system error.");
                }

                model.UpdateState(StartupObjectState.Enabled);

                Logger.LogInfo($"[{model.Name}] Startup object has been enabled.");
            }
        }
        catch (Exception e)
        {
            // On failure the item is set back to Disabled, the state it needed to have for this
            // command.
            model.UpdateState(StartupObjectState.Disabled);
            HandleException(e, model.Name);
        }
        finally
        {
            RaiseCommandExecuteChanges();
        }
    }

    /// <summary>
    /// Selects items by IsDisabled, while CanBatchEnableCommandExecute checks !IsEnabled; both gate
    /// the same batch.
    /// </summary>
    private async void OnBatchEnableCommandExecuted()
    {
        try
        {
            var items = ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.Where(x => x.IsSelected && x.IsDisabled)?.ToList() ?? new List<StartupObjectViewModel>();

            if (items == null || !items.Any())
            {
                return;
            }

            IsBusy = true;
            List<string> errors = new();

            foreach (var item in items)
            {
                try
                {
                    Logger.LogInfo($"[{item.Name}]: Attempt to enable startup object.");
                    item.SetBusy();

                    bool result = await startupManager.UpdateObjectStateAsync(item.StartupObject, StartupStateAction.Enable);

                    if (!result)
                    {
                        throw new Exception("Failed to enable startup object due to system error.");
                    }

                    item.UpdateState(StartupObjectState.Enabled);

                    Logger.LogInfo($"[{item.Name}] Startup object has been enabled.");
                }
                catch (Exception e)
                {
                    // Put back to Disabled, since the batch picked only disabled items.
                    item.UpdateState(StartupObjectState.Disabled);
                    HandleException(e, item.Name, showDialog: false);

                    errors.Add(item.Name);
                }
            }

            if (errors.Any())
            {
                throw new InvalidOperationException($"An error occured during enabling startup objects:\n{string.Join("\n", errors)}");
            }
        }
        catch (Exception e)
        {
            HandleException(e);
        }
        finally
        {
            IsBusy = false;
            RaiseCommandExecuteChanges();
        }
    }

    /// <summary>
    /// A null state, which the indeterminate header checkbox sends, and an empty view are ignored;
    /// only items that pass the filters change selection.
    /// </summary>
    private void OnBatchSelectionUpdateCommandExecuted(bool? state)
    {
        var items = ItemsViewSource?.View?.OfType<StartupObjectViewModel>()?.ToList() ?? new();

        if (items.Count == 0 || state == null)
        {
            return;
        }

        // The handler is detached while selections change, so OnCollectionChanged does not run for
        // each item; the same notifications are raised once below.
        StartupItems!.CollectionChanged -= OnCollectionChanged;

        foreach (var item in items)
        {
            item.IsSelected = state.Value;
        }

        StartupItems!.CollectionChanged += OnCollectionChanged;

        RaisePropertyChanged(nameof(IsAllItemsSelected));
        RaisePropertyChanged(nameof(SelectedItemsCount));
        RaisePropertyChanged(nameof(SelectedItemsLabel));
        RaiseCommandExecuteChanges();
    }

    /// <summary>
    /// Logs an English message with the object name as a prefix when one is given, but the dialog
    /// uses the localized format with just the exception message.
    /// </summary>
    private void HandleException(Exception exception, string? objectName = null, bool showDialog = true)
    {
        string message = objectName == null
            ? $"Unable to exeute action due to an error:\n{exception.Message}"
            : $"Unable to execute action for startup object due to an error:\n{exception.Message}";

        string prefix = objectName != null ? $"[{objectName}]: " : string.Empty;

        Logger.LogError(prefix + message, exception);

        if (showDialog)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToPerformOperation_MessageFormat"), exception.Message));
        }
    }

    private void RaiseCommandExecuteChanges()
    {
        DeleteCommand.RaiseCanExecuteChanged();
        EnableCommand.RaiseCanExecuteChanged();
        DisableCommand.RaiseCanExecuteChanged();
        BatchDeleteCommand.RaiseCanExecuteChanged();
        BatchEnableCommand.RaiseCanExecuteChanged();
        BatchDisableCommand.RaiseCanExecuteChanged();
        BatchSelectionUpdateCommand.RaiseCanExecuteChanged();
    }

    private void OnRefreshCommandExecuted()
    {
        // Clearing IsLoaded lets OnLoad run again, and the old view and collection lose their
        // handlers first, so they no longer call into this view model.
        IsLoaded = false;
        ItemsViewSource?.Filter -= OnFilter;
        StartupItems?.CollectionChanged -= OnCollectionChanged;
        OnLoad();
    }

    /// <summary>
    /// A null direction clears the sort and goes back to ascending by Name; otherwise the view is
    /// sorted by the given property alone.
    /// </summary>
    public void Sort(string propertyName, ListSortDirection? direction)
    {
        if (ItemsViewSource?.View == null)
        {
            return;
        }

        var defaultView = ItemsViewSource.View;

        defaultView.SortDescriptions.Clear();

        if (direction == null)
        {
            defaultView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
        else
        {
            defaultView.SortDescriptions.Add(new SortDescription(propertyName, direction.Value));
        }

        defaultView.Refresh();
    }

    /// <summary>
    /// Rejects an item at the first failing check (type, system flag, Microsoft flag) before
    /// testing the search text.
    /// </summary>
    private void OnFilter(object sender, FilterEventArgs e)
    {
        bool isAccepted = true;
        StartupObjectViewModel? item = e.Item as StartupObjectViewModel;

        // The first active Type option in list order decides; for example, with only "Scheduled
        // Tasks" active, ToStartupType gives Task and a Service item is rejected.
        string? type = ActiveFilters.FirstOrDefault(x => x.Type == FilterType.Type && x.IsActive!.Value)?.Option ?? "All Categories";
        StartupObjectType? objectType = ToStartupType(type);

        if (type != "All Categories" && objectType != item!.Type)
        {
            e.Accepted = false;
            return;
        }

        // System items are hidden unless the "Show System Items" toggle is active.
        bool showSystemItems = ActiveFilters.FirstOrDefault(x => x!.Type == FilterType.Category && string.Equals(x.Option, "Show System Items"))?.IsActive ?? false;
        if (item!.SystemObject && showSystemItems is false)
        {
            e.Accepted = false;
            return;
        }

        bool hideMicrosoftItems = ActiveFilters.FirstOrDefault(x => x!.Type == FilterType.Category && string.Equals(x.Option, "Hide Microsoft Items"))?.IsActive ?? false;
        if (item.MicrosoftObject && hideMicrosoftItems)
        {
            e.Accepted = false;
            return;
        }

        if (!string.IsNullOrWhiteSpace(FilterQuery))
        {
            // Upper-casing both sides makes the search a case-insensitive substring match, so
            // "upd" matches "Updater".
            if (!(item?.Name ?? string.Empty).ToUpperInvariant().Contains(FilterQuery.ToUpperInvariant()))
            {
                isAccepted = false;
            }
        }

        e.Accepted = isAccepted;
    }

    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(IsAllItemsSelected));
        RaisePropertyChanged(nameof(SelectedItemsCount));
        RaisePropertyChanged(nameof(SelectedItemsLabel));
        RaiseCommandExecuteChanges();
    }

    /// <summary>
    /// The IsLoaded guard stops repeat loads; only RefreshCommand clears it.
    /// </summary>
    protected override async void OnLoad()
    {
        if (IsLoaded)
        {
            return;
        }

        try
        {
            ShowBusyIndicator("Startup Manager loading", GetLocalized("StartupView_Busy_Content"));

            var objects = await startupManager.GetStartupObjectsAsync();

            // Initial order is by type, then by name, before the view applies any sort set later
            // through Sort.
            StartupItems = objects
                .Select(item => new StartupObjectViewModel(item))
                .OrderBy(item => item.Type)
                .ThenBy(item => item.Name)
                .ToAutoNotifyCollection();

            StartupItems.CollectionChanged += OnCollectionChanged;

            // Live sorting is off, so changing a property does not re-sort the view until Sort or
            // a refresh runs.
            ItemsViewSource = new CollectionViewSource { Source = StartupItems, IsLiveSortingRequested = false };
            ItemsViewSource.Filter += OnFilter;

            RaisePropertyChanged(nameof(IsAllItemsSelected));
            RaisePropertyChanged(nameof(TotalItemsCount));
            RaisePropertyChanged(nameof(SearchWatermark));
            RaisePropertyChanged(nameof(SelectedItemsLabel));
            RaisePropertyChanged(nameof(HasFilteredItems));
            RaiseCommandExecuteChanges();
        }
        catch (Exception e)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToLoadStatupManager_MessageFormat"), e.Message));
            Logger.LogError($"Failed to load data for Startup Manager", e);
        }
        finally
        {
            HideBusyIndicator();
            // Set even when loading fails, so a failed load is not retried until RefreshCommand
            // clears the flag.
            IsLoaded = true;
        }
    }

    private void OnLocalizationChanged(LocalizationChanged? args)
    {
        // Only the two labels built from localized strings need to be re-raised.
        if (args == null)
        {
            return;
        }

        RaisePropertyChanged("SearchWatermark");
        RaisePropertyChanged("SelectedItemsLabel");
    }

    /// <summary>
    /// Maps a Type option text to its object type; "All Categories" and any unknown text give null,
    /// which OnFilter handles by checking for "All Categories" first.
    /// </summary>
    internal static StartupObjectType? ToStartupType(string type)
    {
        return type switch
        {
            "Applications" => StartupObjectType.Application,
            "Scheduled Tasks" => StartupObjectType.Task,
            "Windows Services" => StartupObjectType.Service,
            "Startup" => StartupObjectType.Startup,
            _ => null,
        };
    }
}
