/*
 * Catalog entry that wraps an ApplicationDto and tracks install status, progress text and a
 * priority. SetProgress drives the status and display text during an operation. OnCancelOperation
 * rolls the status back to OriginalStatus, or to NotInstalled when none was recorded. Callers must
 * therefore set OriginalStatus before changing Status if a cancel has to restore it.
 */
using CyneRix.ClientApp.Models;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using System.Windows;

namespace CyneRix.ClientApp.ViewModels.ApplicationViewModels;

public class LibraryApplicationViewModel : ApplicationViewModelBase
{
    public ApplicationDto AppModel { get; }

    public LibraryApplicationViewModel(ApplicationDto applicationDto) => AppModel = applicationDto;
    private LibraryApplicationViewModel() { }

    public InstallationStatus? OriginalStatus { get; set; } = null;

    private InstallationStatus status = InstallationStatus.NotInstalled;
    public InstallationStatus Status
    {
        get => status;
        set => SetProperty(ref status, value, () => RaisePropertyChanged(nameof(IsProcessing)));
    }

    public void SetProgress(InstallationStatus status, LayoutMode mode, ProgressArgs args)
    {
        Status = status;
        Progress = args.Progress;

        if (GetDownloadProgressStyle() is DownloadProgressStyle.Indeterminate)
        {
            // Compact layout uses its own format string ("{0}/{1}"); the full one names the app and
            // adds the downloaded amount ("[{0}] ... {1}/{2} at {3}"). Both show the percentage of 100
            // with one decimal.
            string message = mode is LayoutMode.Compact ? GetLocalized("AppsView_Progress_CompactDownloadingFormat") 
                : GetLocalized("AppsView_Progress_DownloadingFormat");
            SetDisplayProgress(mode is LayoutMode.Compact
                ? string.Format(message, args.Progress?.ToString("F1"), 100)
                : string.Format(message, Name, args.Progress?.ToString("F1"), 100, args.FormattedDownloadedMb));
        }
        else
        {
            SetDisplayProgress(args.FormattedDownloadedMb);
        }
    }
    
    /// <summary>
    /// True for every intermediate status, meaning anything other than NotInstalled, Installed or
    /// Failed; the Status setter re-raises it.
    /// </summary>
    public bool IsProcessing => Status is not InstallationStatus.NotInstalled && Status is not InstallationStatus.Installed && Status is not InstallationStatus.Failed;

    private int priority;
    public int Priority
    {
        get => priority;
        set => SetProperty(ref priority, value);
    }

    public override string ToString() => Name;

    public override void OnCancelOperation()
    {
        if (OriginalStatus is not null)
        {
            Status = OriginalStatus.Value;
        }
        else
        {
            Status = InstallationStatus.NotInstalled;
        }

        // Raised explicitly because SetProperty stays silent when the restored status equals the
        // current one.
        RaisePropertyChanged(nameof(IsProcessing));
    }
}
