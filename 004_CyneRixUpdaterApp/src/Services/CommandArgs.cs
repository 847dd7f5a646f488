/*
 * The updater's parsed command line. The client passes every value as --name='"value"' (quotes
 * around each value, see the client's UpdateManager and PortableUpdater); Parse reads them through
 * StartOptions and keeps the values without those quotes.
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
                    Start = bool.Parse(Unquote(options.StartAfterUpdate));
                    Theme = Unquote(options.Theme) ?? "Dark";
                    UI = bool.Parse(Unquote(options.UiMode));
                })
                .WithNotParsed(parseErrors => errors.AddRange(parseErrors.Select(formatError)));

            return errors;
        }

        static string Unquote(string value) => value?.Trim('\'', '"');
    }
}
