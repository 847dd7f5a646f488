namespace CyneRix.ClientApp.Localization
{
    /// <summary>
    /// Registers the resource tables and switches the interface language.
    /// </summary>
    public interface ILocalizationService
    {
        void Initialize();
        void ApplyLocalization(string key);
        string GetLocalized(string key);
    }
}
