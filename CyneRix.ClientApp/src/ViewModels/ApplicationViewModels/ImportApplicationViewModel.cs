/*
 * Import-list entry that tracks an app's installation status and progress and decides whether it
 * can still be selected. SetProgress updates the status and the numeric progress. It then writes
 * the display text either as a percentage or as downloaded megabytes, depending on the configured
 * progress style.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using System;
using System.Windows;

namespace CyneRix.ClientApp.ViewModels.ApplicationViewModels;

public class ImportApplicationViewModel  : TemplateApplicationViewModelBase
{
    public ApplicationDto AppModel { get; set; }
    public override bool IsInstalled { get; set; }

    private bool isAvailable;
    public bool IsAvailable
    {
        get => isAvailable;
        // IsAvailable and Status both re-raise CanSelect, so controls bound to selection refresh.
        set => SetProperty(ref isAvailable, value, () => RaisePropertyChanged(nameof(CanSelect)));
    }

    private InstallationStatus status = InstallationStatus.NotInstalled;
    public InstallationStatus Status
    {
        get => status;
        set => SetProperty(ref status, value, () => RaisePropertyChanged(nameof(CanSelect)));
    }

    public void SetProgress(InstallationStatus status, ProgressArgs progress)
    {
        Status = status;
        Progress = progress.Progress;

        if (GetDownloadProgressStyle() is DownloadProgressStyle.Indeterminate)
        {
            var message = GetLocalized("AppsView_Progress_DownloadingFormat");
            // "Downloading [name] 2 of 3: 42.4/100 at 3.1 MB": the percentage is shown with one
            // decimal, e.g. 42.37 becomes "42.4"; a null Progress formats as empty text.
            SetDisplayProgress(string.Format(message, Name, progress.Progress?.ToString("F1"), 100, progress.FormattedDownloadedMb));
        }
        else
        {
            SetDisplayProgress(progress.FormattedDownloadedMb);
        }
    }

    /// <summary>
    /// Selectable only when IsSelected is non-null, the app is available, and Status is
    /// NotInstalled or Failed.
    /// </summary>
    public override bool CanSelect => IsSelected is not null && IsAvailable && Status is InstallationStatus.NotInstalled or InstallationStatus.Failed;
}
