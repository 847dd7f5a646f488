using CyneRix.Core.Models;

namespace CyneRix.Core.Settings.Models;

/// <summary>
/// The app catalog templates saved by export and import.
/// </summary>
public class TemplateSettings
{
    public List<AppCatalogTemplate> Templates { get; set; } = [];
}
