namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Language chosen on the older language page.
/// </summary>
public class LocalizationSettings
{
    public string DefaultLanguage { get; set; } = "English";
}
