/*
 * The updater's parsed command line. The client passes every value as --name='"value"' (quotes
 * around each value, see the client's UpdateManager and PortableUpdater); Parse reads them through
 * StartOptions and keeps the values without those quotes. A --start or --ui other than True/False,
 * --help and --version come back as errors; a theme other than Light is Dark.
 */
using System.Collections.Generic;
using System.Linq;
using CommandLine;
using CommandLine.Text;

namespace CyneRix.UpdaterApp.Services
{
    public static class CommandArgs
    {
        public static string Exe { get; private set; }

        public static string Version { get; private set; }

        public static string DownloadUrl { get; private set; }

        public static bool Start { get; private set; }

        public static string Theme { get; private set; }

        public static bool UI { get; private set; }

        // Fills the properties from the arguments; returns the parser's errors (none when all was read).
        public static List<string> Parse(string[] args)
        {
            var errors = new List<string>();
            var formatError = SentenceBuilder.Create().FormatError;

            new Parser(settings => settings.HelpWriter = null).ParseArguments<StartOptions>(args)
                .WithParsed(options =>
                {
                    Exe = Unquote(options.Exe);
                    Version = Unquote(options.Version);
                    DownloadUrl = Unquote(options.Url);
                    Start = ParseBool("start", options.StartAfterUpdate, errors);
                    Theme = Unquote(options.Theme) == "Light" ? "Light" : "Dark";
                    UI = ParseBool("ui", options.UiMode, errors);
                })
                .WithNotParsed(parseErrors => errors.AddRange(parseErrors.Select(error =>
                    error is HelpRequestedError or VersionRequestedError ? error.Tag.ToString() : formatError(error))));

            return errors;
        }

        static string Unquote(string value) => value?.Trim('\'', '"');

        static bool ParseBool(string name, string value, List<string> errors)
        {
            if (bool.TryParse(Unquote(value), out var result))
            {
                return result;
            }

            errors.Add($"Option '{name}' takes True or False, not '{value}'.");
            return false;
        }
    }
}
