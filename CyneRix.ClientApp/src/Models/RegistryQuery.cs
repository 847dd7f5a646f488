/*
 * Which keys to read: each node (a path under HKLM and HKCU) and, unless IgnoreSubkeys is set,
 * its direct subkeys that pass SubKeysFilter. RequestedProperties are read always (empty when
 * absent), every other value only with IncludeOwnValues. The static queries read the keys the
 * rest of the program writes: installed programs (the Uninstall keys plus the portable apps this
 * program records), the portable apps alone, the running-state flag, the release channel, and
 * everything under the program's own keys for the diagnostics zip.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace CyneRix.ClientApp.Models;

public class RegistryQuery : RegistryOperationBase
{
    private const string PortableAppsNode = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RallaTixPortableApps";

    public List<string> Nodes { get; set; } = [];

    public List<string> RequestedProperties { get; set; } = [];

    public bool IgnoreSubkeys { get; set; }

    public bool IncludeOwnValues { get; set; }

    public Func<RegistryKey, bool> SubKeysFilter { get; set; }

    public static RegistryQuery InstalledAppsQuery => new()
    {
        Nodes =
        [
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
            PortableAppsNode
        ],
        RequestedProperties =
        [
            "DisplayName", "DisplayVersion", "Publisher", "DisplayIcon", "UninstallString",
            "InstallLocation", "InstallDate", "URLInfoAbout", "AppPath", "Folder"
        ],
        // Like the Windows list of programs: entries without a name, system components and
        // updates of another entry are left out.
        SubKeysFilter = key => !string.IsNullOrEmpty(key?.GetValue("DisplayName")?.ToString())
                               && key.GetValue("SystemComponent") is not 1
                               && key.GetValue("ParentKeyName") == null
    };

    public static RegistryQuery PortableAppsQuery => new()
    {
        Nodes = [PortableAppsNode],
        RequestedProperties =
        [
            "DisplayName", "DisplayVersion", "Publisher", "DisplayIcon", "InstallDate", "AppPath", "Folder"
        ]
    };

    public static RegistryQuery AppStateQuery => new()
    {
        Nodes = [@"SOFTWARE\Wow6432Node\RallaTix\Options\AppCatalogStatus\"],
        RequestedProperties = ["IsAppRunning"],
        IgnoreSubkeys = true
    };

    public static RegistryQuery InstallerQuery => new()
    {
        Nodes = [@"SOFTWARE\RallaTix\RallaTix Home Updater\"],
        RequestedProperties = ["Channel"],
        IgnoreSubkeys = true
    };

    public static RegistryQuery CollectRegistryDataQuery => new()
    {
        Nodes =
        [
            @"SOFTWARE\RallaTix",
            @"SOFTWARE\RallaTix\DownloadedApps",
            @"SOFTWARE\Wow6432Node\RallaTix\Options",
            PortableAppsNode
        ],
        IncludeOwnValues = true
    };

    public override string ToQueryInfo() =>
        $"{base.ToQueryInfo()}, nodes: {string.Join(", ", Nodes)}, values: {string.Join(", ", RequestedProperties)}";
}
