/*
 * Extension methods over IRegistryManager that read and write per-application option flags,
 * terms-of-service acceptance, the scheduler reminder preference and the telemetry-reported
 * version under fixed registry nodes, and uninstall portable apps. Reads build a RegistryQuery
 * naming one node and the wanted properties, pass a non-null predicate, and fall back to defaults
 * when nothing comes back. Writes send a RegistryUpdateCommand to the TOS node. Portable removal
 * deletes the app's files before deleting its registry key.
 */
namespace CyneRix.ClientApp.Services.Extensions
{
    using CyneRix.ClientApp.Services.Interfaces;
    using CyneRix.Core.Models;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using TosModel = CyneRix.ClientApp.Models.TosModel;
    using Version = System.Version;

    public static class IRegistryManagerExtensions
    {
        public static Models.RegistryObject GetApplicationRegistryProperties(this IRegistryManager registryManager, ApplicationDto application)
        {
            // Property names are a prefix plus the internal name, falling back to Name when that
            // is null. For Name "Foo" with no internal name, the names are "Skip_Foo",
            // "DisableAutoCheck_Foo" and "Manual_Install_Foo".
            string skip = "Skip_" + (application.VelverenInternalName ?? application.Name);
            string disableAutoCheck = "DisableAutoCheck_" + (application.VelverenInternalName ?? application.Name);
            string skipInstall = "Manual_Install_" + (application.VelverenInternalName ?? application.Name);

            // IgnoreSubkeys limits the read to the Options node itself. A null result becomes
            // RegistryObject.Empty(), so callers never receive null.
            return registryManager.GetRegistryObject(
                new Models.RegistryQuery
                {
                    Nodes = new List<string> { @"SOFTWARE\RallaTix\Options" },
                    IgnoreSubkeys = true,
                    RequestedProperties = new List<string> { skipInstall, skip, disableAutoCheck }
                },
                r => r != null) ?? Models.RegistryObject.Empty();
        }

        public static TosModel GetTosModel(this IRegistryManager registryManager)
        {
            Models.RegistryObject? registry = registryManager.GetRegistryObject(
                new Models.RegistryQuery
                {
                    Nodes = new List<string> { @"SOFTWARE\RallaTix\TOS" },
                    IgnoreSubkeys = false,
                    RequestedProperties = new List<string> { nameof(TosModel.Accepted), "Version" }
                },
                r => r != null);

            // A missing node or value reads as not accepted with a null version.
            bool accepted = registry?.Get<bool>(nameof(TosModel.Accepted), false) ?? false;
            string? version = registry?.Get<string?>("Version", null);

            return new TosModel(accepted, version);
        }

        public static bool IsShowReminder(this IRegistryManager registryManager)
        {
            Models.RegistryObject? registry = registryManager.GetRegistryObject(
                new Models.RegistryQuery
                {
                    Nodes = new List<string> { @"SOFTWARE\RallaTix\TOS" },
                    IgnoreSubkeys = false,
                    RequestedProperties = new List<string> { nameof(TosModel.ShowSchedulerReminder) }
                },
                r => r != null);

            // The default is true, so the reminder shows unless false has been stored explicitly.
            return registry?.Get<bool>(nameof(TosModel.ShowSchedulerReminder), true) ?? true;
        }

        public static void SetIsShowReminder(this IRegistryManager registryManager, bool value)
        {
            // Overwrites the same property that IsShowReminder reads back.
            var cmd = new Models.RegistryUpdateCommand(
                registryNode: @"SOFTWARE\RallaTix\TOS",
                registryProperty: new KeyValuePair<string, object?>(nameof(TosModel.ShowSchedulerReminder), value)
                );

            registryManager.UpdateRegistry(cmd);
        }

        public static void SetTosAccepted(this IRegistryManager registryManager)
        {
            // One command writes three values: Accepted as true, the current local time as Date,
            // and the fixed Version string "2.0". GetTosModel reads back Accepted and Version.
            var cmd = new Models.RegistryUpdateCommand(
                registryNode: @"SOFTWARE\RallaTix\TOS",
                registryProperty:
                [
                    new KeyValuePair<string, object?>(nameof(TosModel.Accepted), true),
                    new KeyValuePair<string, object?>(nameof(TosModel.Date), DateTime.Now),
                    new KeyValuePair<string, object?>("Version", "2.0")
                ]);

            registryManager.UpdateRegistry(cmd);
        }

        public static void RemovePortableApp(this IRegistryManager registryManager, Models.RegistryObject registryObject, string portableDir)
        {
            // RemovePortableFiles swallows its exceptions, so the registry key is deleted even
            // when files are locked or missing.
            RemovePortableFiles(registryObject, portableDir);

            // Path.Combine joins with a backslash, giving the app's subkey named by its
            // DisplayName.
            var keyPath = Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RallaTixPortableApps", registryObject.DisplayName);
            var cmd = new Models.RegistryDeleteCommand(keyPath);

            registryManager.DeleteRegistry(cmd);
        }

        static void RemovePortableFiles(Models.RegistryObject regObj, string portableDir)
        {
            try
            {
                // The empty default makes File.Exists false, so nothing is deleted when AppPath is
                // absent.
                string appExe = regObj.Get("AppPath", string.Empty);
                if (File.Exists(appExe)) File.Delete(appExe);

                string appDir = regObj.Get("Folder", string.Empty);

                // The guard stops the shared portable root from being deleted recursively when
                // Folder points at it. The comparison is an exact ordinal match.
                if (Directory.Exists(appDir) && !string.Equals(appDir, portableDir))
                    Directory.Delete(appDir, true);
            }
            // ignored, if user has executables running or anything else that cant be removed
            catch { }
        }

        public static Version? GetTelemetryReportedVersion(this IRegistryManager registryManager)
        {
            Models.RegistryObject? registry = registryManager.GetRegistryObject(
                new Models.RegistryQuery
                {
                    Nodes = new List<string> { @"SOFTWARE\RallaTix\TOS" },
                    IgnoreSubkeys = false,
                    RequestedProperties = new List<string> { nameof(TosModel.TelemetryReportedVersion) }
                },
                r => r != null);

            string? value = registry?.Get<string?>(nameof(TosModel.TelemetryReportedVersion), null);
            // An absent or empty value returns null, meaning no version has been reported yet. A
            // value such as "1.2" parses to 1.2, while a malformed string makes the Version
            // constructor throw.
            return string.IsNullOrEmpty(value) ? null : new Version(value);
        }

        public static void SetTelemetryReportedVersion(this IRegistryManager registryManager, Version version)
        {
            // Writes the property that GetTelemetryReportedVersion reads from the same TOS node.
            var cmd = new Models.RegistryUpdateCommand(
                registryNode: @"SOFTWARE\RallaTix\TOS",
                registryProperty: new KeyValuePair<string, object?>(nameof(TosModel.TelemetryReportedVersion), version)
                );

            registryManager.UpdateRegistry(cmd);
        }
    }
}
