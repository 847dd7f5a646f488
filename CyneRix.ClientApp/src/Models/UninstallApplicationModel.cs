/*
 * Holds one application's registry data for the uninstaller list. DisplayName, IsSelected and
 * IsUninstalling raise change notifications for bindings, and the other settable properties are
 * plain. ShortName, AppInfo, InstallTimestamp and Version are worked out from the raw strings each
 * time they are read. Equality and hashing use the display name, the parsed version and the
 * publisher. Two entries from different registry keys compare equal when those three values match.
 */
using System;
using Prism.Mvvm;

namespace CyneRix.ClientApp.Models
{
    /// <summary>
    /// Represents an application which is displayed inside the
    /// Uninstaller overview. It contains the required additional fields
    /// to display all supported applications and to match
    /// all the different uninstaller mechanisms.
    /// </summary>
    public class UninstallApplicationModel : BindableBase
    {
        private string displayName;
        private bool isSelected;
        private bool isUninstalling;

        /// <summary>
        /// Gets/Sets the registry key name for the uninstaller application.
        /// </summary>
        public string AssociatedRegistryKey { get; set; }

        /// <summary>
        /// Gets/Sets the displayable name for the application.
        /// This is the name as it was found in the registry. As some
        /// applications have included the information that it is
        /// a portable version, this will be removed from all versions.
        /// So for example, "7-Zip Portable" will be cleaned up into "7-Zip"
        /// </summary>
        public string DisplayName
        {
            get => displayName;
            set
            {
                // Prism's SetProperty assigns the value and raises PropertyChanged for DisplayName
                // only when the value differs, and only then runs the callback. The callback makes
                // bindings re-read ShortName, which is derived from DisplayName, and assigning the
                // same name raises nothing.
                SetProperty(
                    ref displayName,
                    value,
                    () =>
                    {
                        RaisePropertyChanged(nameof(ShortName));
                    });
            }
        }

        /// <summary>
        /// Gets the short name for the application.
        /// </summary>
        public string ShortName
        {
            get
            {
                // Null and empty names are returned as they are, so Replace is never called on
                // null.
                if (string.IsNullOrEmpty(DisplayName))
                {
                    return DisplayName;
                }

                // Replace is ordinal and case-sensitive and removes the word wherever it appears,
                // not only at the end: "7-Zip Portable" becomes "7-Zip " and Trim then gives
                // "7-Zip".
                return DisplayName.Replace("Portable", "").Trim();
            }
        }

        /// <summary>
        /// Gets/Sets the display version for the application.
        /// </summary>
        public string DisplayVersion { get; set; }

        /// <summary>
        /// Gets/Sets the publisher for the application.
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// Gets/Sets the install date for the application.
        /// This is the raw value as retrieved from the registry.
        /// </summary>
        public string InstallDate { get; set; }

        /// <summary>
        /// Gets/Sets the uninstall parameters.
        /// </summary>
        public string UninstallArgs { get; set; }

        /// <summary>
        /// Gets/Sets the local icon file for the application.
        /// </summary>
        public string IconFile { get; set; }

        /// <summary>
        /// Gets/Sets the .pmpc name for the application.
        /// </summary>
        public string PmpcName { get; set; }

        /// <summary>
        /// Gets/Sets the source url or icon.
        /// </summary>
        public string IconUrl { get; set; }

        /// <summary>
        /// Gets/Sets whether the application is from the library.
        /// </summary>
        public bool IsLibraryApplication { get; set; }

        /// <summary>
        /// Gets/Sets whether the application has been identified
        /// as a portable app. In that case, no uninstall arguments
        /// are required.
        /// </summary>
        public bool IsPortable { get; set; }

        /// <summary>
        /// Gets the application display info.
        /// </summary>
        public string AppInfo
        {
            get
            {
                // Built on every read; a null DisplayVersion concatenates as empty text, giving
                // for example "7-Zip v.".
                return this.DisplayName + " v." + this.DisplayVersion;
            }
        }

        /// <summary>
        /// Gets/Sets the advanced matching options which define
        /// how the uninstaller will try to find the application.
        /// </summary>
        public string AdvancedMatchingOptions { get; set; }

        /// <summary>
        /// Gets/Sets the installation folder for the application.
        /// </summary>
        public string InstallFolder { get; set; }

        /// <summary>
        /// Gets/Sets whether the application is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // SetProperty raises PropertyChanged only when the flag actually changes, so
                // selecting an item that is already selected notifies nothing; IsUninstalling
                // below behaves the same.
                this.SetProperty(ref this.isSelected, value);
            }
        }

        /// <summary>
        /// Gets/Sets whether the application is currently
        /// being uninstalled.
        /// </summary>
        public bool IsUninstalling
        {
            get
            {
                return this.isUninstalling;
            }
            set
            {
                this.SetProperty(ref this.isUninstalling, value);
            }
        }

        /// <summary>
        /// Gets the installation date for the application.
        /// </summary>
        public DateTime? InstallTimestamp
        {
            get
            {
                // Parsed again on every read from the raw registry string; a blank or
                // whitespace-only value gives null before any parsing is tried.
                if (string.IsNullOrWhiteSpace(this.InstallDate))
                {
                    return null;
                }

                // DateTime.TryParse uses the current culture's formats, so whether a given raw
                // value parses depends on the machine's culture. Any value it rejects yields null
                // rather than an exception.
                if (!DateTime.TryParse(this.InstallDate, out DateTime result))
                {
                    return null;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the version of the application.
        /// </summary>
        public Version Version
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.DisplayVersion))
                {
                    return null;
                }

                // Version.TryParse needs two to four numeric parts: "1.2.3" gives 1.2.3, while "5"
                // or "1.2 beta" fail and yield null.
                if (!Version.TryParse(DisplayVersion, out Version result))
                {
                    return null;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets whether both objects are equal.
        /// </summary>
        /// <param name="obj">The object to check.</param>
        /// <returns>True when the objects are equal, else false.</returns>
        public override bool Equals(object obj)
        {
            // The as cast makes null and objects of any other type unequal to this one.
            var other = obj as UninstallApplicationModel;
            if (other is null)
            {
                return false;
            }

            // Compares the raw DisplayName rather than ShortName, and the parsed Version rather
            // than its text. So "1.2" and "1.2.0" differ, because the build part is -1 in one and
            // 0 in the other. Two versions that fail to parse are both null and compare equal,
            // since static Equals treats two nulls as equal.
            return Equals(other.DisplayName, DisplayName) &&
                    Equals(other.Version, Version) &&
                    Equals(other.Publisher, Publisher);
        }

        /// <summary>
        /// Gets the hash code for this instance.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the same three values that Equals compares, so equal instances always give
            // equal hash codes; Version supplies its own value-based hash.
            return HashCode.Combine(DisplayName, Version, Publisher);
        }
    }
}
