/*
 * Install of a portable app: the file is downloaded to FilePath and, when it is an archive,
 * extracted into BaseFolder. OnSuccess records the app, OnFailure puts back the renamed old copy.
 */
using System;

namespace CyneRix.ClientApp.Models;

public class InstallPortableCommandArgs : InstallCommandArgs
{
    public InstallPortableCommandArgs(ApplicationViewModelBase model) : base(model)
    {
    }

    public string FilePath { get; set; }

    public string BaseFolder { get; set; }

    public Action OnSuccess { get; set; }

    public Action OnFailure { get; set; }
}
