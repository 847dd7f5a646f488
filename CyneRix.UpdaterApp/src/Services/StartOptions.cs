/*
 * Declares the command-line options that CommandLineParser binds the updater's arguments to. Every
 * option is a string, including start and ui, so any conversion to a flag happens wherever these
 * values are read. Only theme may be omitted.
 */
using CommandLine;

namespace CyneRix.UpdaterApp.Services
{
    public class StartOptions
    {
        [Option("url", Required = true, HelpText = "Application update download url")]
        public string Url { get; set; }

        [Option("exe", Required = true, HelpText = "Application executable path")]
        public string Exe { get; set; }

        [Option("version", Required = true, HelpText = "Application version")]
        public string Version { get; set; }

        [Option("start", Required = true, HelpText = "Start application after upgrade")]
        public string StartAfterUpdate { get; set; }

        [Option("theme", Required = false, HelpText = "Default theme")]
        public string Theme { get; set; }

        [Option("ui", Required = true, HelpText = "Indicates whether app needs to be run in UI or non UI mode")]
        public string UiMode { get; set; }
    }
}
