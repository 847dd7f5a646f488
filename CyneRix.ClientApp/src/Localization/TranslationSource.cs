/*
 * Turns dotted keys into translated strings by looking them up in resource managers registered by
 * base name, and pushes culture changes out to bindings. A binding asks the singleton's indexer
 * for a key. The key is split at its last dot into a table name and an entry, and a leading-dot
 * shorthand is mapped to a table by its prefix. The current culture is tried before en-US.
 * Managers must be registered through AddResourceManager before lookups can succeed, and setting
 * CurrentCulture raises a change for all properties so every bound indexer reads its text again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;

using CyneRix.ClientApp.Resources.ApplicationsView;
using CyneRix.ClientApp.Resources.DialogViews;
using CyneRix.ClientApp.Resources.ErrorViews;
using CyneRix.ClientApp.Resources.SettingsView;
using CyneRix.ClientApp.Resources.StartupView;

using AboutView = CyneRix.ClientApp.Resources.AboutView;
using Common = CyneRix.ClientApp.Resources.Common.Common;
using SchedulerView = CyneRix.ClientApp.Resources.SchedulerView.Scheduler;
using Settings = CyneRix.ClientApp.Resources.SettingsView.Settings;
using UninstallerView = CyneRix.ClientApp.Resources.UninstallerView.Uninstaller;

namespace CyneRix.ClientApp.Localization;

/// <summary>
/// This class can be used to access the translations of all resources compiled in
/// this app.
/// In addition, it is used if a culture/language change occurs.
/// </summary>
/// <seealso cref="Translation"/>
/// <seealso cref="INotifyPropertyChanged"/>
public class TranslationSource : INotifyPropertyChanged
{
    /// <summary>
    /// A Dictionary of each resource manager.
    /// </summary>
    private readonly Dictionary<string, ResourceManager>
        resourceManagerDictionary = new();

    /// <summary>
    /// The default culture to search localizations in.
    /// </summary>
    private readonly CultureInfo defaultCulture = new("en-US");

    /// <summary>
    /// A static instance of this class to be used as a data source in binding
    /// contexts.
    /// </summary>
    public static TranslationSource Instance { get; } = new();

    /// <summary>
    /// Indexer for resource tables / keys.
    /// </summary>
    /// <param name="key">The key to find a translation of.</param>
    public string this[string key]
    {
        get
        {
            (string resourceDictionaryName, string resourceKey) = SplitName(key);
            // For example, "Some.Table.Title" splits into table "Some.Table" and entry "Title",
            // while ".Common_Title" splits into an empty table and "Common_Title".
            if (string.IsNullOrEmpty(resourceDictionaryName))
            {
                // Passes the whole key, leading dot included, because every prefix tested in
                // ResolveTypeName starts with a dot.
                resourceDictionaryName = ResolveTypeName(key);
            }
            string resolvedValue = GetLocalizedString(resourceDictionaryName, resourceKey);
            // Text that is missing or blank in the current culture falls back to en-US; a table
            // that was never registered gives null in both tries.
            if (string.IsNullOrWhiteSpace(resolvedValue))
            {
                resolvedValue =
                    GetLocalizedString(resourceDictionaryName, resourceKey, defaultCulture);
            }
            // The raw key is shown only when both lookups return null; whitespace-only text from
            // en-US is returned as it is.
            return resolvedValue ?? key;
        }
    }

    /// <summary>
    /// Main method to extract the translated resource.
    /// </summary>
    /// <param name="dictName">The type name of the resource to localize.</param>
    /// <param name="resourceKey">The name of the key to localize.</param>
    /// <param name="culture">The culture to localize at.</param>
    private string GetLocalizedString(string dictName, string resourceKey, CultureInfo
        culture = null)
    {
        string returnValue = null;
        // If no culture specified, this uses the current culture.
        culture ??= currentCulture;
        // Until CurrentCulture is first set, culture is still null here, and
        // ResourceManager.GetString then uses the thread's current UI culture. An unknown table
        // name yields null rather than an exception, which lets the indexer fall back.
        if (resourceManagerDictionary.ContainsKey(dictName))
        {
            returnValue = resourceManagerDictionary[dictName]
                .GetString(resourceKey, culture);
        }
        return returnValue;
    }

    /// <summary>
    /// Gets and sets the current culture, notifies the program on change.
    /// </summary>
    public CultureInfo CurrentCulture
    {
        get => currentCulture;
        set
        {
            // Assigning the culture already held raises no event, so bindings are not refreshed
            // for nothing.
            if (currentCulture != value)
            {
                SetCulture(value);
                // An empty property name tells WPF that all properties changed, which makes every
                // binding to the indexer fetch its text again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }

    /// <summary>
    /// Sets the new culture to the current thread & property.
    /// </summary>
    /// <param name="cultureInfo">The new culture.</param>
    private void SetCulture(CultureInfo cultureInfo)
    {
        // Only the calling thread's UI culture changes; other threads keep their own.
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        currentCulture = cultureInfo;
    }

    /// <summary>
    /// Fires when the current culture changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Currently used culture.
    /// </summary>
    private CultureInfo currentCulture;

    /// <summary>
    /// Adds a new resource manager to the dictionary.
    /// </summary>
    /// <param name="resourceManager">The new resource manager to add.</param>
    public void AddResourceManager(ResourceManager resourceManager)
    {
        // Managers are keyed by BaseName, and a second manager with the same BaseName is ignored,
        // so the first registration wins. A lookup finds a table only when the resolved name
        // equals that BaseName.
        if (!resourceManagerDictionary.ContainsKey(resourceManager.BaseName))
        {
            resourceManagerDictionary.Add(resourceManager.BaseName, resourceManager);
        }
    }

    /// <summary>
    /// Splits the key to extract the Dictionary-Type and the actual key.
    /// </summary>
    /// <param name="name">The name.</param>
    public static (string, string) SplitName(string name)
    {
        // The key must contain a dot. With none, LastIndexOf gives -1 and the range slice throws
        // ArgumentOutOfRangeException.
        var lastIndexOfDot = name.LastIndexOf('.');
        return (name[..lastIndexOfDot], name[(lastIndexOfDot + 1)..]);
    }

    /// <summary>
    /// Gets the full resource Type name of the dictionary from the key if it
    /// starts with a ".".
    /// </summary>
    private static string ResolveTypeName(string key)
    {
        // Prefixes are tested in order and the first match wins; ".StartupView" is matched without
        // an underscore, so any key that starts with it maps to the startup table.
        if (key.StartsWith(".Common_"))
        {
            return typeof(Resources.Common.Common).FullName;
        }
        if (key.StartsWith(".AppsView_"))
        {
            return typeof(ApplicationsView).FullName;
        }
        if (key.StartsWith(".StartupView"))
        {
            return typeof(Startup).FullName;
        }
        if (key.StartsWith(".UninstallerView_"))
        {
            return typeof(UninstallerView).FullName;
        }
        if (key.StartsWith(".SchedulerView_"))
        {
            return typeof(SchedulerView).FullName;
        }
        if (key.StartsWith(".SettingsView_"))
        {
            return typeof(Settings).FullName;
        }
        if (key.StartsWith(".AboutView_"))
        {
            return typeof(AboutView.About).FullName;
        }
        if (key.StartsWith(".Dialogs_"))
        {
            return typeof(Dialogs).FullName;
        }
        if (key.StartsWith(".Errors_"))
        {
            return typeof(Errors).FullName;
        }
        // With no matching prefix, the full key is returned as the table name. That normally
        // matches no registered manager, so the indexer ends up returning the key.
        return key;
    }
}
