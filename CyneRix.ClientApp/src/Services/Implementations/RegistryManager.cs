/*
 * Reads, writes and deletes Windows registry keys. Queries run against HKEY_LOCAL_MACHINE and then
 * HKEY_CURRENT_USER, turning each named node, and unless told otherwise its direct subkeys, into
 * RegistryObjects; only objects reporting IsValid are kept. Writes and deletes touch only
 * HKEY_LOCAL_MACHINE. Failures are logged; reads throw only when nothing could be gathered, while
 * writes and deletes rethrow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using Microsoft.Win32;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations;

public class RegistryManager : IRegistryManager
{
    private readonly ILogger logger;

    public RegistryManager(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Partial failure is tolerated: if one hive throws but the other yields objects, those results
    /// are returned and the error is only logged.
    /// </summary>
    public List<RegistryObject> GetRegistryObjects(RegistryQuery query)
    {
        var registryObjects = new List<RegistryObject>();
        var exceptions = new List<Exception>();

        try
        {
            registryObjects.AddRange(InternalGetRegistryObjects(query, Registry.LocalMachine));
        }
        catch (Exception ex)
        {
            exceptions.Add(ex);
            InternalLogError(Registry.LocalMachine, ex, query);
        }

        try
        {
            registryObjects.AddRange(InternalGetRegistryObjects(query, Registry.CurrentUser));
        }
        catch (Exception ex)
        {
            exceptions.Add(ex);
            InternalLogError(Registry.CurrentUser, ex, query);
        }

        // Throws only when at least one hive failed and no object came back; a query that simply
        // matches nothing returns an empty list.
        if (exceptions.Count != 0 && registryObjects.Count == 0)
        {
            throw new AggregateException("Failed to access Windows registry", exceptions);
        }

        // Results from both hives are merged and then sorted by Version, highest first.
        return registryObjects.OrderByDescending(r => r.Version).ToList();
    }

    /// <summary>
    /// Runs the full two-hive query, then returns the first object in Version order that the filter
    /// accepts, or null when none does.
    /// </summary>
    public RegistryObject? GetRegistryObject(RegistryQuery query, Func<RegistryObject, bool> filter)
    {
        var registryObjects = GetRegistryObjects(query);
        return registryObjects.Find(x => filter.Invoke(x));
    }

    public void UpdateRegistry(RegistryUpdateCommand command)
    {
        RegistryKey? regKey = null;
        try
        {
            // Opens the node for writing, or creates it along with any missing parent keys, so an
            // update does not fail just because the key is new.
            regKey = Registry.LocalMachine.OpenSubKey(command.Node, true)
                     ?? Registry.LocalMachine.CreateSubKey(command.Node, true);

            foreach (var keyValuePair in command.Properties)
            {
                // Every property is written as a REG_SZ string value, replacing any existing value
                // of the same name.
                regKey.SetValue(keyValuePair.Key, keyValuePair.Value, RegistryValueKind.String);
            }
        }
        catch (Exception ex)
        {
            InternalLogError(regKey, ex, command);
            throw;
        }
        finally
        {
            regKey?.Dispose();
        }
    }

    public void DeleteRegistry(RegistryDeleteCommand command)
    {
        try
        {
            // throwOnMissingSubKey is false, so deleting an absent key does nothing; a key that
            // still has subkeys makes DeleteSubKey throw, and that error is logged and rethrown.
            Registry.LocalMachine.DeleteSubKey(command.Node, false);
        }
        catch (Exception ex)
        {
            InternalLogError(Registry.LocalMachine, ex, command);
            throw;
        }
    }

    /// <summary>
    /// Builds one object from a key; each requested property is always added, with an empty string
    /// when the key is null or lacks that value.
    /// </summary>
    private static RegistryObject CreateRegistryObject(string? node, RegistryKey? registryKey,
                                                       List<string> requestedProps, bool includeOwnValues)
    {
        var registryObject = new RegistryObject();

        // Add properties from the Registry that were requested
        foreach (var propName in requestedProps)
        {
            var propValue = registryKey?.GetValue(propName)?.ToString();
            if (propValue == null)
            {
                propValue = string.Empty;
            }

            registryObject.Add(propName, propValue);
        }

        // Add all own value pairs
        if (includeOwnValues)
        {
            string[] names = registryKey?.GetValueNames() ?? new string[0];
            foreach (string name in names)
            {
                string value;
                object val = registryKey.GetValue(name);
                // Non-empty binary values are shown as their decimal bytes separated by spaces,
                // e.g. {1, 2, 255} becomes "1 2 255".
                if (val is byte[] bytes && bytes.Length != 0)
                {
                    value = String.Join(" ", bytes);
                }
                else
                {
                    value = val?.ToString();
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                }

                registryObject.Add(name, value);
            }
        }

        // RegKey and RegNode are added only to valid objects, so objects that are later discarded
        // never carry location data.
        if (registryObject.IsValid)
        {
            registryObject.Add("RegKey", registryKey.Name);
            registryObject.Add("RegNode", node);
        }

        return registryObject;
    }

    /// <summary>
    /// Reads every node of the query from one hive. A node that cannot be opened still yields an
    /// object with empty values. Errors on one node are collected so that the remaining nodes are
    /// still read.
    /// </summary>
    private List<RegistryObject> InternalGetRegistryObjects(RegistryQuery query, RegistryKey? hive)
    {
        List<RegistryObject> registryObjects = [];
        void TryAddToCollection(RegistryObject obj)
        {
            if (!obj.IsValid)
            {
                // ReSharper disable once RedundantJumpStatement
                return;
            }

            registryObjects.Add(obj);
        }

        var exceptions = new List<Exception>();

        foreach (var regNode in query.Nodes)
        {
            using var regKey = hive.OpenSubKey(regNode, RegistryKeyPermissionCheck.ReadSubTree,
                                               RegistryRights.ReadKey);
            try
            {
                TryAddToCollection(CreateRegistryObject(regKey?.Name, regKey, query.RequestedProperties,
                                                        query.IncludeOwnValues));

                if (query.IgnoreSubkeys)
                {
                    continue;
                }

                var subKeyNames = regKey?.GetSubKeyNames().ToList() ?? [];
                foreach (var subKeyName in subKeyNames)
                {
                    // Each subkey's object records its parent node's full name as RegNode; e.g.
                    // node Software\X with subkey A gives a RegKey ending in Software\X\A and a
                    // RegNode ending in Software\X.
                    using var subKey = hive.OpenSubKey(Path.Combine(regNode, subKeyName),
                                                       RegistryKeyPermissionCheck.ReadSubTree,
                                                       RegistryRights.ReadKey);
                    // SubKeysFilter, when set, decides for each opened subkey whether it becomes
                    // an object.
                    if (query.SubKeysFilter != null && !query.SubKeysFilter.Invoke(subKey))
                    {
                        continue;
                    }

                    TryAddToCollection(CreateRegistryObject(regKey?.Name, subKey, query.RequestedProperties,
                                                            query.IncludeOwnValues));
                }
            }
            catch (Exception ex)
            {
                InternalLogError(regKey, ex);
                exceptions.Add(ex);
            }
        }

        if (exceptions.Count != 0 && registryObjects.Count == 0)
        {
            throw new Exception("Failed to read reg keys from node");
        }

        return registryObjects;
    }

    public void UpdateRegistry(params RegistryUpdateCommand[] commands)
    {
        foreach (var command in commands)
        {
            UpdateRegistry(command);
        }
    }

    public bool IsRegistryKeyExists(string node)
    {
        using RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey(node);
        return registryKey != null;
    }

    /// <summary>
    /// Returns true as soon as the node has any subkey under HKEY_LOCAL_MACHINE, HKEY_CURRENT_USER
    /// or any hive loaded under HKEY_USERS, checked in that order; a missing key counts as having
    /// none.
    /// </summary>
    public bool HasSubKeys(string node)
    {
        using RegistryKey? localMachineKey = Registry.LocalMachine.OpenSubKey(node);
        if (localMachineKey?.SubKeyCount > 0)
        {
            return true;
        }

        using RegistryKey? currentUserKey = Registry.CurrentUser.OpenSubKey(node);
        if (currentUserKey?.SubKeyCount > 0)
        {
            return true;
        }

        var subKeyNames = Registry.Users.GetSubKeyNames();
        foreach (var subKeyName in subKeyNames)
        {
            var keyPath = Path.Combine(subKeyName, node);
            using RegistryKey? userKey = Registry.Users.OpenSubKey(keyPath);
            if (userKey?.SubKeyCount > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Logs the exception message, the key name (or UNKNOWN when no key was opened) and the
    /// operation's query info when one is given.
    /// </summary>
    private void InternalLogError(RegistryKey? key, Exception exception, RegistryOperationBase? operation = null)
    {
        StringBuilder sb = new();
        sb.AppendLine($"Failed to access registry due to an error: {exception.Message}");
        sb.Append($"Failed on key: {key?.Name ?? "UNKNOWN"}");

        if (operation != null)
        {
            sb.Append(operation.ToQueryInfo());
        }

        logger.LogError(sb.ToString(), exception);
    }
}
