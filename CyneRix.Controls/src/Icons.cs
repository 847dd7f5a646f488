/*
 * Collects resource key strings as constants, each built from the constant's own name plus a
 * suffix. The keys are fixed at compile time, so they can be used in attribute arguments and
 * switch cases.
 */
using JetBrains.Annotations;

namespace CyneRix.Controls
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public static class Icons
    {
        public const string Apps = nameof(Apps) + "Icon";

        public const string Settings = nameof(Settings) + "Icon";

        public const string Scheduler = nameof(Scheduler) + "Icon";

        public const string Uninstaller = nameof(Uninstaller) + "Icon";

        public const string About = nameof(About) + "Icon";

        public const string Startup = nameof(Startup) + "Icon";

        /// <summary>
        /// From here on the suffix is SettingsIcon, so Download yields DownloadSettingsIcon and not
        /// DownloadIcon.
        /// </summary>
        public const string Download = nameof(Download) + "SettingsIcon";

        public const string Appearance = nameof(Appearance) + "SettingsIcon";

        public const string Export = nameof(Export) + "SettingsIcon";

        public const string Technical = nameof(Technical) + "SettingsIcon";

        public const string Logging = nameof(Logging) + "SettingsIcon";

        public const string Language = nameof(Language) + "SettingsIcon";
    }
}
