/*
 * Base of every view model. The shared services come from the application container on first use,
 * so derived view models take only their own services in their constructors. OnLoad runs each time
 * a view that holds the view model as its own DataContext is loaded: a class handler for the Loaded
 * event of every UserControl and Window, registered once here, finds that view model and calls it.
 * The busy indicator is shown through IsBusy with a title and a text. GetLocalized adds the leading
 * dot that TranslationSource needs for a bare key. The restore-point helpers open a System Restore
 * point when the technical settings ask for one and commit it afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace CyneRix.ClientApp.ViewModels;

public abstract class BaseViewModel : BindableBase
{
    private const string RestorePointDescription = "Software Updater Restore Point";

    private ISettingsManager settingsManager;
    private IDialogService dialogService;
    private ILogger logger;
    private ITelemetry telemetry;
    private IEventAggregator eventAggregator;
    private IRegionManager regionManager;
    private bool isBusy;
    private bool isLoaded;
    private string busyTitle;
    private string busyContent;
    private bool isRestorePointCreated;

    static BaseViewModel()
    {
        EventManager.RegisterClassHandler(typeof(UserControl), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnViewLoaded));
        EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnViewLoaded));
    }

    public ISettingsManager SettingsManager => settingsManager ??= this.GetDependency<ISettingsManager>();

    public IDialogService DialogService => dialogService ??= this.GetDependency<IDialogService>();

    public ILogger Logger => logger ??= this.GetDependency<ILogger>();

    public ITelemetry Telemetry => telemetry ??= this.GetDependency<ITelemetry>();

    public IEventAggregator EventAggregator => eventAggregator ??= this.GetDependency<IEventAggregator>();

    public IRegionManager RegionManager => regionManager ??= this.GetDependency<IRegionManager>();

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value, OnIsBusyChanged);
    }

    public bool IsLoaded
    {
        get => isLoaded;
        set => SetProperty(ref isLoaded, value);
    }

    public string BusyTitle
    {
        get => busyTitle;
        private set => SetProperty(ref busyTitle, value);
    }

    public string BusyContent
    {
        get => busyContent;
        private set => SetProperty(ref busyContent, value);
    }

    /// <summary>
    /// Keys are passed without the leading dot, e.g. "Common_Button_Yes" is looked up as
    /// ".Common_Button_Yes".
    /// </summary>
    public string GetLocalized(string key) => TranslationSource.Instance["." + key];

    /// <summary>
    /// Runs when the view that owns this view model has loaded, again after each navigation back
    /// to it; view models that must load once check IsLoaded themselves.
    /// </summary>
    protected virtual void OnLoad()
    {
        IsLoaded = true;
    }

    /// <summary>
    /// The texts of a finished busy phase are cleared, so the next one never shows them.
    /// </summary>
    protected virtual void OnIsBusyChanged()
    {
        if (!IsBusy)
        {
            BusyTitle = null;
            BusyContent = null;
        }
    }

    protected void ShowBusyIndicator(string title, string content)
    {
        BusyTitle = title;
        BusyContent = content;
        IsBusy = true;
    }

    protected void HideBusyIndicator()
    {
        IsBusy = false;
    }

    /// <summary>
    /// Opens a restore point named after the given operation when the technical settings ask for
    /// one; a failure is logged and the operation goes on without it.
    /// </summary>
    protected async Task TryCreateRestorePointWhenEnabledAsync(string description, CancellationToken cancellationToken = default)
    {
        try
        {
            if (!(SettingsManager.GetTechnicalSettings()?.IsRestorePointBeforeUpdate ?? false))
            {
                return;
            }

            await this.GetDependency<IOperationSystemService>().CreateRestorePointAsync(new CreateRestorePointArgs(description, RestorePointDescription), cancellationToken);
            isRestorePointCreated = true;
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Commits the restore point opened by TryCreateRestorePointWhenEnabledAsync, if one was.
    /// </summary>
    protected async Task TryCommitRestorePointWhenCreatedAsync()
    {
        if (!isRestorePointCreated)
        {
            return;
        }

        isRestorePointCreated = false;
        try
        {
            await this.GetDependency<IOperationSystemService>().CommitRestorePointAsync(new CommitRestorePointArgs(RestorePointDescription), CancellationToken.None);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Only a view whose DataContext is set on the view itself (by ViewModelLocator, code-behind or
    /// a binding) loads its view model; elements that inherit the DataContext do not.
    /// </summary>
    private static void OnViewLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement view
            && view.ReadLocalValue(FrameworkElement.DataContextProperty) != DependencyProperty.UnsetValue
            && view.DataContext is BaseViewModel viewModel)
        {
            viewModel.OnLoad();
        }
    }
}
