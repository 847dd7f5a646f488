/*
 * Base of the two app tabs ("My Apps" and "App Library"). Update hands the tab its rows and builds
 * AppsViewSource over them with the given sorting and grouping; the view lists AppsViewSource.View.
 * ApplyAppsFilter (and setting SearchQuery) re-filters that view: OnFilter hides hidden rows, rows
 * whose name does not contain the search text, and rows outside the active type and category
 * filters. Update also builds Filters, the options of the view's filter box (All / non-portable /
 * portable, ARM when the tab has ARM apps, and the tab's categories), keeping the state of options
 * that were there before; FilterCommand applies them with the search text. UpdateTotalAppsCount
 * counts the rows left, which SearchWatermark shows. Apps that finished an operation are collected
 * in ProcessedApps and reported to telemetry by SendTelemetryForProcessedApps.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using CyneRix.ClientApp.ViewModels;
using Prism.Commands;

namespace CyneRix.ClientApp.Models;

public abstract class TabViewModelBase : BaseViewModel
{
    private const string AllAppsFilter = "All Apps";
    private const string ArmAppsFilter = "ARM-based Apps";
    private const string PortableAppsFilter = "Portable Apps";
    private const string NonPortableAppsFilter = "Non-portable Apps";

    private List<ApplicationViewModelBase> apps = [];
    private List<FilterOption> activeFilters = [];
    private ObservableCollection<FilterOption> filters;
    private ICommand filterCommand;
    private CollectionViewSource appsViewSource;
    private string searchQuery;
    private LayoutMode layoutMode;
    private bool isSelectionMode;
    private bool isSelectionEnabled;
    private int totalAppsCount;

    protected TabViewModelBase()
    {
        LoadSettings();
    }

    public virtual string Name => GetType().Name;

    public IEnumerable<ApplicationViewModelBase> Apps => apps;

    public CollectionViewSource AppsViewSource
    {
        get => appsViewSource;
        set => SetProperty(ref appsViewSource, value);
    }

    public IEnumerable<FilterOption> ActiveFilters => activeFilters;

    public ObservableCollection<FilterOption> Filters
    {
        get => filters;
        private set => SetProperty(ref filters, value);
    }

    /// <summary>
    /// Run by the view when its filter box reports changed options.
    /// </summary>
    public ICommand FilterCommand => filterCommand ??= new DelegateCommand(() => ApplyAppsFilter(SearchQuery, Filters));

    public string SearchWatermark => string.Format(GetLocalized("AppsView_SearchBox_WtermarkFormat"), TotalAppsCount);

    public List<SortDescription> SortDescriptors { get; set; }

    public List<ApplicationViewModelBase> ProcessedApps { get; } = [];

    public string SearchQuery
    {
        get => searchQuery;
        set => ApplyAppsFilter(value, ActiveFilters);
    }

    public LayoutMode LayoutMode
    {
        get => layoutMode;
        set => SetProperty(ref layoutMode, value);
    }

    public bool IsSelectionMode
    {
        get => isSelectionMode;
        set => SetProperty(ref isSelectionMode, value, InvalidateCommands);
    }

    /// <summary>
    /// True while the list shows at least one row (UpdateTotalAppsCount), so there is something to
    /// select.
    /// </summary>
    public bool IsSelectionEnabled
    {
        get => isSelectionEnabled;
        set => SetProperty(ref isSelectionEnabled, value);
    }

    public int TotalAppsCount
    {
        get => totalAppsCount;
        private set => SetProperty(ref totalAppsCount, value, () => RaisePropertyChanged(nameof(SearchWatermark)));
    }

    public abstract List<T> GetApps<T>() where T : ApplicationViewModelBase;

    public abstract List<T> GetSelectedApps<T>() where T : ApplicationViewModelBase;

    public abstract T GetApp<T>(string appName) where T : ApplicationViewModelBase;

    public abstract void Sort(ListSortDirection? direction);

    public abstract void InvalidateCommands();

    public abstract void OnLocalizationChanged();

    protected abstract void InvalidateSortDescriptors();

    /// <summary>
    /// Called once from the constructor; tabs read the settings they keep in their override. The
    /// base keeps none of its own.
    /// </summary>
    protected virtual void LoadSettings()
    {
    }

    /// <summary>
    /// Replaces the rows and the view over them; the previous search text and filters apply to
    /// the new view as well.
    /// </summary>
    public virtual void Update(IEnumerable<ApplicationViewModelBase> applications, List<SortDescription> sortDescriptions = null, List<GroupDescription> groupDescriptions = null)
    {
        if (AppsViewSource != null)
        {
            AppsViewSource.Filter -= OnFilter;
        }

        apps = applications.ToList();
        UpdateFilters();
        var viewSource = new CollectionViewSource { Source = apps };
        sortDescriptions?.ForEach(viewSource.SortDescriptions.Add);
        groupDescriptions?.ForEach(viewSource.GroupDescriptions.Add);
        viewSource.Filter += OnFilter;
        AppsViewSource = viewSource;

        RaisePropertyChanged(nameof(Apps));
        UpdateTotalAppsCount();
    }

    /// <summary>
    /// Only options with IsActive true count as filters.
    /// </summary>
    public void ApplyAppsFilter(string query, IEnumerable<FilterOption> filters)
    {
        activeFilters = filters?.Where(f => f.IsActive == true).ToList() ?? [];
        searchQuery = query;
        RaisePropertyChanged(nameof(SearchQuery));
        RaisePropertyChanged(nameof(ActiveFilters));

        AppsViewSource?.View?.Refresh();
        UpdateTotalAppsCount();
    }

    /// <summary>
    /// Rebuilds the filter options for the current rows. An option that was there before keeps
    /// its state; new ones start as "All Apps" and every category active, so nothing is hidden.
    /// The active options become the filters of the new view.
    /// </summary>
    private void UpdateFilters()
    {
        var options = new List<FilterOption>
        {
            new() { Type = FilterType.Type, Option = AllAppsFilter },
            new() { Type = FilterType.Type, Option = NonPortableAppsFilter },
            new() { Type = FilterType.Type, Option = PortableAppsFilter }
        };
        if (apps.Any(app => app.IsArmApp))
        {
            options.Add(new() { Type = FilterType.Type, Option = ArmAppsFilter });
        }

        options.AddRange(apps.Select(app => app.Category).Distinct().OrderBy(category => category)
            .Select(category => new FilterOption { Type = FilterType.Category, Option = category }));

        foreach (var option in options)
        {
            var previous = Filters?.FirstOrDefault(f => f.Type == option.Type && f.Option == option.Option);
            option.IsActive = previous?.IsActive ?? (option.Type == FilterType.Category || option.Option == AllAppsFilter);
        }

        // The ARM option goes away with the last ARM app; "All Apps" then takes its place.
        if (!options.Any(f => f.Type == FilterType.Type && f.IsActive == true))
        {
            options[0].IsActive = true;
        }

        Filters = new ObservableCollection<FilterOption>(options);
        activeFilters = options.Where(f => f.IsActive == true).ToList();
        RaisePropertyChanged(nameof(ActiveFilters));
    }

    public void UpdateTotalAppsCount()
    {
        TotalAppsCount = AppsViewSource?.View?.Cast<object>().Count() ?? 0;
        IsSelectionEnabled = TotalAppsCount > 0;
    }

    /// <summary>
    /// Sends one event naming the processed apps, then starts a new collection; nothing is sent
    /// when no app was processed.
    /// </summary>
    public void SendTelemetryForProcessedApps(string action, string source)
    {
        if (ProcessedApps.Count == 0)
        {
            return;
        }

        var properties = new Dictionary<string, string>
        {
            ["Action"] = action,
            ["Source"] = source,
            ["Tab"] = Name,
            ["Count"] = ProcessedApps.Count.ToString(),
            ["Apps"] = string.Join(", ", ProcessedApps.Select(a => a.Name))
        };
        ProcessedApps.Clear();

        _ = Telemetry.SendAsync("Applications", properties);
    }

    /// <summary>
    /// The first active type option decides the kind of row (ARM, portable, non-portable); active
    /// category options, when there are any, limit the rows to those categories; the search text
    /// must appear in the name, ignoring case.
    /// </summary>
    protected virtual void OnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is not ApplicationViewModelBase app || app.IsHidden)
        {
            e.Accepted = false;
            return;
        }

        var type = activeFilters.FirstOrDefault(f => f.Type == FilterType.Type)?.Option;
        var categories = activeFilters.Where(f => f.Type == FilterType.Category).Select(f => f.Option).ToList();

        var typeMatches = type switch
        {
            ArmAppsFilter => app.IsArmApp,
            PortableAppsFilter => app.IsPortable,
            NonPortableAppsFilter => !app.IsPortable,
            _ => true
        };
        var categoryMatches = categories.Count == 0 || categories.Contains(app.Category);
        var nameMatches = string.IsNullOrWhiteSpace(searchQuery)
            || (app.Name ?? string.Empty).ToUpperInvariant().Contains(searchQuery.ToUpperInvariant());

        e.Accepted = typeMatches && categoryMatches && nameMatches;
    }
}
