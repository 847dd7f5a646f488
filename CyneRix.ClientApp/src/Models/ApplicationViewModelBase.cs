/*
 * Base of one app row, shared by the "My Apps", "App Library" and template lists: the catalog data
 * of the app, its selection, the progress of a running operation with the text shown for it, and
 * the cancellation of that operation. GenerateCancelationToken starts a new operation; CancelCommand
 * cancels it, clears the progress and lets the row roll its status back in OnCancelOperation.
 */
using System.Windows.Input;
using CyneRix.ClientApp.ViewModels;
using CyneRix.Core.Models;
using Prism.Commands;

namespace CyneRix.ClientApp.Models;

public abstract class ApplicationViewModelBase : BaseViewModel
{
    private bool isSelected;
    private bool isAutoInstallEnabled;
    private double? progress;
    private string displayProgress;
    private string version;
    private string latestVersion;
    private string currentVersion;
    private ICommand cancelCommand;

    public string Name { get; set; }

    /// <summary>
    /// The name without the word "Portable", e.g. "7-Zip Portable" gives "7-Zip".
    /// </summary>
    public string ShortName => string.IsNullOrEmpty(Name) ? Name : Name.Replace("Portable", "").Trim();

    public string VelverenInternalName { get; set; }

    public IEnumerable<string> VelverenProcessKeys { get; set; } = [];

    public string Vendor { get; set; }

    public string Category { get; set; }

    public string IconUrl { get; set; }

    public string ExecutableUrl { get; set; }

    public string InstallUrl { get; set; }

    public string InstallArgs { get; set; }

    public bool IsPortable { get; set; }

    public bool IsArmApp { get; set; }

    /// <summary>
    /// Rows marked hidden (e.g. uninstalled apps) are left out of the tab lists and selections.
    /// </summary>
    public bool IsHidden { get; set; }

    public string Version
    {
        get => version;
        set => SetProperty(ref version, value);
    }

    public string LatestVersion
    {
        get => latestVersion;
        set => SetProperty(ref latestVersion, value);
    }

    public string CurrentVersion
    {
        get => currentVersion;
        set => SetProperty(ref currentVersion, value);
    }

    public bool IsSelected
    {
        get => isSelected;
        set => SetProperty(ref isSelected, value);
    }

    public bool IsAutoInstallEnabled
    {
        get => isAutoInstallEnabled;
        set => SetProperty(ref isAutoInstallEnabled, value);
    }

    public double? Progress
    {
        get => progress;
        set => SetProperty(ref progress, value);
    }

    /// <summary>
    /// Progress text of the running operation, as set by SetDisplayProgress.
    /// </summary>
    public string DisplayProgress
    {
        get => displayProgress;
        private set => SetProperty(ref displayProgress, value);
    }

    /// <summary>
    /// Lines the name may take in a tile; rows with extra badges override it.
    /// </summary>
    public virtual int MaxTextLines => 4;

    public CancellationTokenSource CancellationTokenSource { get; set; }

    public bool IsCancelled => CancellationTokenSource?.IsCancellationRequested ?? false;

    public ICommand CancelCommand => cancelCommand ??= new DelegateCommand(OnCancelCommandExecuted);

    public void GenerateCancelationToken()
    {
        CancellationTokenSource = new CancellationTokenSource();
        RaisePropertyChanged(nameof(IsCancelled));
    }

    public void SetDisplayProgress(string text)
    {
        DisplayProgress = text;
    }

    public DownloadProgressStyle GetDownloadProgressStyle()
    {
        return SettingsManager.GetAppearanceSettings()?.DownloadProgressStyle ?? DownloadProgressStyle.CircleWithDownloadSpeed;
    }

    /// <summary>
    /// Rolls the row back after its operation was cancelled; rows with a status override it.
    /// </summary>
    public virtual void OnCancelOperation()
    {
        IsBusy = false;
    }

    /// <summary>
    /// Progress reports that arrive after the cancel are ignored by the tabs (IsCancelled), so the
    /// row clears its progress here.
    /// </summary>
    private void OnCancelCommandExecuted()
    {
        CancellationTokenSource?.Cancel();
        RaisePropertyChanged(nameof(IsCancelled));
        Progress = null;
        SetDisplayProgress(null);
        OnCancelOperation();
    }
}
