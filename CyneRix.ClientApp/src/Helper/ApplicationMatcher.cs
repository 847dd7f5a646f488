/*
 * Finds the registry entry of a catalog app. An entry matches when its DisplayName is the app's
 * name, alone or followed by more words ("7-Zip 23.01 (x64)" for "7-Zip", but not "GitHub
 * Desktop" for "Git"), and its Publisher and the app's vendor contain one another (either may be
 * missing). Portable apps match only the entries this program writes for portable apps, other
 * apps only the other entries. Names are compared ignoring case.
 */
using System;
using System.IO;
using System.Linq;
using CyneRix.ClientApp.Models;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Helper;

public static class ApplicationMatcher
{
    private const string PortableAppsKey = "RallaTixPortableApps";

    public static RegistryObject? IsMatch(ApplicationDto app, params RegistryObject[] registryObjects)
    {
        if (string.IsNullOrWhiteSpace(app?.Name))
        {
            return null;
        }

        bool isPortable = app.Type == ApplicationType.Portable;
        return registryObjects.FirstOrDefault(ro => ro != null
                                                    && IsPortableEntry(ro) == isPortable
                                                    && IsNameMatch(ro.DisplayName, app.Name.Trim())
                                                    && IsVendorMatch(ro.Get("Publisher"), app.Vendor));
    }

    public static bool MatchPortable(RegistryObject registryObject, ApplicationViewModelBase model) =>
        string.Equals(registryObject?.DisplayName, model?.Name, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// File name for a downloaded installer when neither the server nor the URL gives one.
    /// </summary>
    public static string GetInstallerName(InstallCommandArgs args)
    {
        var name = string.IsNullOrWhiteSpace(args.Version) ? args.AppName : $"{args.AppName} {args.Version}";
        var invalid = Path.GetInvalidFileNameChars();
        return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray()) + ".exe";
    }

    private static bool IsPortableEntry(RegistryObject registryObject) =>
        registryObject.RegNode?.EndsWith(PortableAppsKey, StringComparison.OrdinalIgnoreCase) == true;

    private static bool IsNameMatch(string displayName, string appName)
    {
        if (string.IsNullOrEmpty(displayName) || !displayName.StartsWith(appName, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return displayName.Length == appName.Length || !char.IsLetterOrDigit(displayName[appName.Length]);
    }

    private static bool IsVendorMatch(string publisher, string vendor) =>
        string.IsNullOrWhiteSpace(publisher) || string.IsNullOrWhiteSpace(vendor)
        || publisher.Contains(vendor.Trim(), StringComparison.OrdinalIgnoreCase)
        || vendor.Contains(publisher.Trim(), StringComparison.OrdinalIgnoreCase);
}
