/*
 * Wraps a StartupObject for data binding, copying its fields into change-notifying properties when
 * it is constructed. It also derives a file path with any arguments cut off, and a command label
 * chosen by the object's type. The system, Microsoft, enabled, disabled and removable flags are
 * computed on each read from the copied values. Callers mark an item busy with SetBusy, then call
 * UpdateState, which writes the new state and start mode back to the wrapped object and clears the
 * busy flag.
 */
using CyneRix.Core.Models;
using Prism.Mvvm;
using System;
using System.Linq;

namespace CyneRix.ClientApp.Models;

public partial class StartupObjectViewModel : BindableBase
{
    private string name;
    private string file;
    private string publisher;
    private string registryPath;
    private string startMode;
    private bool isSelected;
    private bool isBusy;
    private StartupObject startupObject;
    private StartupObjectType type;
    private StartupObjectState state;

    public StartupObject StartupObject
    {
        get { return startupObject; }
    }
    private StartupObjectViewModel()
    {
    }
    /// <summary>
    /// Values are copied once here, so later changes made directly to the StartupObject are not
    /// shown until UpdateState writes through this view model.
    /// </summary>
    public StartupObjectViewModel(StartupObject startupObject)
    {
        this.startupObject = startupObject;

        Name = this.startupObject.DisplayName;
        File = this.startupObject.File;
        Publisher = this.startupObject.Publisher;
        Type = this.startupObject.Type;
        State = this.startupObject.State;
        StartMode = this.startupObject.StartMode;
        RegistryPath = this.startupObject.RegistryPath;
        FileWithoutArgs = ParseFileName(this.startupObject.File);

        OpenImageCommandLabel = this.Type == StartupObjectType.Task
            ? "Open in Task Scheduler"
            : "Open in Registry Editor";
    }

    /// <summary>
    /// Extensions are tried in the order .exe, .dll, .lnk, and the path is cut at the first
    /// occurrence of the first one found; for example "C:\App\Tool.EXE /s" gives "C:\App\Tool.exe",
    /// since the list's lowercase extension is appended.
    /// </summary>
    private static string? ParseFileName(string? fileFullName)
    {
        if (string.IsNullOrEmpty(fileFullName))
        {
            return null;
        }
        string[] extensions = [".exe", ".dll", ".lnk"];

        foreach (var extension in extensions)
        {
            if (fileFullName.Contains(extension, StringComparison.OrdinalIgnoreCase))
            {
                string cleanPath = fileFullName[..fileFullName.IndexOf(extension, StringComparison.OrdinalIgnoreCase)];
                // If nothing but whitespace comes before the extension, as in ".exe -x", the loop
                // moves on to the next extension and may end by returning null.
                if (!string.IsNullOrWhiteSpace(cleanPath))
                {
                    return cleanPath + extension;

                }
            }
        }
        return null;
    }

    public string OpenImageCommandLabel { get; }

    public string? FileWithoutArgs { get; }

    public string? Name
    {
        get { return name; }
        private set { SetProperty(ref name, value); }
    }

    public string? File
    {
        get { return file; }
        private set { SetProperty(ref file, value); }
    }

    public string? Publisher
    {
        get { return publisher; }
        private set { SetProperty(ref publisher, value); }
    }

    public string? RegistryPath
    {
        get { return registryPath; }
        private set { SetProperty(ref registryPath, value); }
    }

    public StartupObjectType Type
    {
        get { return type; }
        private set { SetProperty(ref type, value); }
    }

    public string StartMode
    {
        get { return startMode; }
        private set { SetProperty(ref startMode, value); }
    }

    public StartupObjectState State
    {
        get { return state; }
        private set
        {
            // Prism calls this callback only when the value actually changes, and it refreshes the
            // two flags computed from State.
            SetProperty(ref state, value, () =>
            {
                RaisePropertyChanged(nameof(IsEnabled));
                RaisePropertyChanged(nameof(IsDisabled));
            });
        }
    }

    public bool IsSelected
    {
        get { return isSelected; }
        set { SetProperty(ref isSelected, value); }
    }

    public bool IsBusy
    {
        get { return isBusy; }
        private set { SetProperty(ref isBusy, value); }
    }

    public bool SystemObject
    {
        // The match is a case-insensitive substring, so a path such as "C:\WINDOWS\System32\a.exe"
        // also counts.
        get => ContainsAny(this.File, "Windows\\system");
    }

    public bool MicrosoftObject
    {
        get => ContainsAny(this.File, "Microsoft") || ContainsAny(this.Publisher, "Microsoft");
    }

    public bool IsEnabled
    {
        get => this.State == StartupObjectState.Enabled;
    }

    public bool IsDisabled
    {
        get => this.State == StartupObjectState.Disabled;
    }

    public bool CanRemove
    {
        // Only objects whose type is not Startup can be removed.
        get => this.startupObject is not null && this.startupObject.Type != StartupObjectType.Startup;
    }

    public void SetBusy()
    {
        this.IsBusy = true;
    }

    /// <summary>
    /// Any state other than Enabled sets the start mode to "Disabled".
    /// </summary>
    public void UpdateState(StartupObjectState state)
    {
        this.State = state;

        this.StartMode = state == StartupObjectState.Enabled ? "Auto" : "Disabled";

        // Copying the values back keeps the wrapped model in line with what the view shows.
        this.startupObject.State = this.State;
        this.startupObject.StartMode = this.StartMode;

        this.IsBusy = false;
    }

    /// <summary>
    /// Returns at the first part found; a null value gives false, because null?.Contains yields
    /// null and null is not equal to true.
    /// </summary>
    private static bool ContainsAny(string? value, params string[] parts)
    {
        foreach (var part in parts)
        {
            if (value?.Contains(part, StringComparison.OrdinalIgnoreCase) == true)
            {
                return true;
            }
        }
        return false;
    }
}
