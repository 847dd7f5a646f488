namespace CyneRix.ClientApp.Models
{
    /// <summary>
    /// Represents the args for the uninstall commands
    /// to be either executed from the UI or from the
    /// tray icon.
    /// </summary>
    public class UninstallCommandArgs
    {
        /// <summary>
        /// Gets/Sets the name of the uninstaller application.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets/Sets the uninstaller args.
        /// </summary>
        public string UninstallArgs { get; set; }

        /// <summary>
        /// Gets/Sets whether the item is portable.
        /// </summary>
        public bool IsPortable { get; set; }
    }
}
