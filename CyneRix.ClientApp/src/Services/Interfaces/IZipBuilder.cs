/*
 * Declares a fluent builder: Create and each With call return the builder for chaining, and Build
 * ends the chain with a string.
 */
namespace CyneRix.ClientApp.Services.Interfaces
{
    public interface IZipBuilder
    {
        IZipBuilder Create(string fileName);
        IZipBuilder WithSystemInfo();
        IZipBuilder WithSettings();
        IZipBuilder WithLogs();
        IZipBuilder WithRegistryKeys();
        IZipBuilder WithUpdaterConfigs();
        IZipBuilder WithAppCatalogInfo();
        IZipBuilder WithScheduledTasksInfo();
        string Build();
    }
}
