/*
 * One queued install or update of an app row. The pipeline fills InstallerFullPath after the
 * download and OnCompleted when a batch waits for it; Progress reports each stage back to the row.
 * CanInstallValidationCallback runs right before the installer starts; it allows the install
 * unless an update replaces it with a check for the app's running processes.
 * ToString gives the installer arguments, as they are logged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyneRix.ClientApp.Models;

public class InstallCommandArgs
{
    public InstallCommandArgs(ApplicationViewModelBase model)
    {
        Model = model;
    }

    public ApplicationViewModelBase Model { get; }

    public string AppName { get; set; }

    public string VelverenInternalName { get; set; }

    public string Version { get; set; }

    public string InstallUrl { get; set; }

    public string InstallArgs { get; set; }

    public string InstallerFullPath { get; set; }

    public bool SilentInstall { get; set; }

    public bool IsUpdate { get; set; }

    public bool ShouldCreateRestorePoint { get; set; }

    public CancellationToken CancellationToken { get; set; }

    public IProgress<(InstallationStatus, ProgressArgs)> Progress { get; set; }

    public Func<ApplicationViewModelBase, Task<bool>> CanInstallValidationCallback { get; set; } = _ => Task.FromResult(true);

    public Action OnCompleted { get; set; }

    public override string ToString() => SilentInstall ? InstallArgs ?? string.Empty : string.Empty;
}
