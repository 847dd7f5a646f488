using CyneRix.Core.Models;

namespace CyneRix.Core.Services.Interfaces
{
    public interface IUpdaterConfigurator
    {
        IniFile ReadUpdaterConfiguration(string configPath);

        void SetUpdaterConfiguration(string configPath, IniFile configuration);
    }
}
