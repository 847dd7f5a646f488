using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.Core.Services.Implementations
{
    /// <summary>
    /// Provides functionality to work with Updater configuration written in updater.ini.
    /// Can be used to read settings from updater.ini and write settings to updater.ini.
    /// </summary>
    public class UpdaterConfigurator : IUpdaterConfigurator
    {
        /// <summary>
        /// Reads updater.ini configuration and encapsulates it into IniFile object.
        /// </summary>
        /// <param name="configPath">Path to updater.ini configuration</param>
        /// <returns>
        /// IniFile object containing all sections and values.
        /// Raw updater.ini file looks like this: this method reads it into IniFile object.
        /// <code>
        /// [Section name]
        /// valueName=someValue
        /// [Section 2 name]
        /// anotherValue=anotherSomeValue
        /// </code>
        /// </returns>
        /// <exception cref="InvalidOperationException">Thrown when there is no configuration file by specified path</exception>
        public IniFile ReadUpdaterConfiguration(string configPath)
        {
            if (!File.Exists(configPath))
            {
                throw new InvalidOperationException("updater.ini file does not exists or was not found by path " + configPath);
            }

            var updaterConfiguration = new IniFile();
            var sectionName = string.Empty;

            foreach (var line in File.ReadLines(configPath))
            {
                if (IniFile.IsSection(line))
                {
                    sectionName = line;
                    updaterConfiguration.AddValues(sectionName);
                    continue;
                }
                else if (line.Contains('='))
                {
                    var valueName = line.Split('=').FirstOrDefault();
                    var value = line.Split('=', 2).LastOrDefault();
                    updaterConfiguration.AddValues(sectionName, new KeyValuePair<string, object>(valueName, value));
                }
            }

            return updaterConfiguration;
        }

        /// <summary>
        /// Accepting IniFile object, writes it to updater.ini configuration
        /// </summary>
        /// <param name="configPath">Path to updater.ini configuration</param>
        /// <param name="configuration">IniFile configuration object obtained from raw .ini file</param>
        public void SetUpdaterConfiguration(string configPath, IniFile configuration)
        {
            File.WriteAllText(configPath, configuration.ToWritable());
        }
    }
}
