/*
 * Compares an installed and a remote version string and reports whether an update is available.
 * Each string is cut down to its first dotted number run, padded with zeros to four parts and
 * parsed as a Version. Any failure along the way gives OutDated instead of an exception.
 */
using CyneRix.ClientApp.Models;

using System.Text.RegularExpressions;

namespace CyneRix.ClientApp.Helper;

public static class VersionHelper
{
    private static readonly Regex versionRegex = new Regex(@"\d+(?:\.\d+)+");
    private static readonly Regex versionNumbersOnlyRegex = new Regex(@"[^0-9.]");

    public static Status GetAppVersionStatus(string installedAppVersion, string remoteAppVersion)
    {
        try
        {
            // A missing version on either side counts as current, not as a failure.
            if (string.IsNullOrEmpty(installedAppVersion) || string.IsNullOrEmpty(remoteAppVersion))
            {
                return Status.UpToDate;
            }

            NormalizeVersion(ref installedAppVersion);
            NormalizeVersion(ref remoteAppVersion);

            string installedAppVersionStr = versionRegex.Match(installedAppVersion).Value;
            string remoteAppVersionStr = versionRegex.Match(remoteAppVersion).Value;

            if (!Version.TryParse(installedAppVersionStr, out var installedVersion))
            {
                throw new InvalidOperationException($"Not able to parse {installedAppVersionStr}. Please make sure you are using valid argument");
            }

            if (!Version.TryParse(remoteAppVersionStr, out var remoteVersion))
            {
                throw new InvalidOperationException($"Not able to parse {remoteAppVersionStr}. Please make sure you are using valid argument");
            }

            // An installed version newer than the remote one also counts as UpToDate.
            return installedVersion < remoteVersion ? Status.UpdateAvailable : Status.UpToDate;
        }
        catch
        {
            // sometimes you might not be able to compare versions - just reinstall app
            return Status.OutDated;
        }
    }

    private static string NormalizeVersion(ref string version)
    {
        if (string.IsNullOrEmpty(version))
        {
            version = "1.0.0.0";
        }

        // Keeps only the first run of digits and dots, so "v2.3-beta" becomes "2.3"; input with no
        // digits stays unchanged and then fails the numeric check.
        version = Regex.Replace(version, @"^.*?[vV]?\.?(\d+(?:\.\d+)*)(?=\D|$).*$", "$1");

        string[] versionParts = version.Split('.');

        // Check if all parts are numeric
        if (versionParts.Any(p => !int.TryParse(p, out _)))
        {
            throw new ArgumentException("Invalid version format");
        }

        version = string.Join(".", versionParts.Concat(Enumerable.Repeat("0", 4 - versionParts.Length)));
        return version;
    }
}
