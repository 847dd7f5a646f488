/*
 * Values read from one registry key, as text. RegistryManager adds the requested values (empty
 * when absent) and, for a valid object, the key's full name (RegKey) and the queried node (RegNode).
 * An empty value counts as missing: Get returns the default for it. The typed Get converts the
 * text with the invariant culture ("True" -> true) and falls back to the default when it cannot.
 * Version is the leading dotted number of DisplayVersion, so objects sort by version.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace CyneRix.ClientApp.Models;

public class RegistryObject
{
    private static readonly Regex VersionRegex = new(@"\d+(\.\d+){0,3}");

    private readonly Dictionary<string, string> values = new(StringComparer.OrdinalIgnoreCase);

    public IEnumerable<KeyValuePair<string, string>> Properties => values;

    public bool IsValid => values.Values.Any(v => !string.IsNullOrEmpty(v));

    public string DisplayName => Get("DisplayName");

    public string InstallLocation => Get("InstallLocation");

    public string UninstallArgs => Get("UninstallString");

    public string AboutUrl => Get("URLInfoAbout");

    public string RegKey => Get("RegKey");

    public string RegNode => Get("RegNode");

    public Version Version
    {
        get
        {
            var match = VersionRegex.Match(Get("DisplayVersion", string.Empty));
            if (!match.Success)
            {
                return null;
            }

            return Version.TryParse(match.Value.Contains('.') ? match.Value : match.Value + ".0", out var version) ? version : null;
        }
    }

    public static RegistryObject Empty() => new();

    public void Add(string key, string value) => values[key] = value;

    public string Get(string key) => Get(key, null);

    public string Get(string key, string defaultValue) =>
        values.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : defaultValue;

    public T Get<T>(string key, T defaultValue)
    {
        var value = Get(key, null);
        if (value == null)
        {
            return defaultValue;
        }

        try
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
        {
            return defaultValue;
        }
    }
}
