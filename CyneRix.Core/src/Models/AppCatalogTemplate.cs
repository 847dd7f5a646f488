namespace CyneRix.Core.Models;

/// <summary>
/// An app catalog exported to or imported from FilePath, kept in the template settings. Action is
/// "Export" for exported catalogs; Copy gives an editable copy with the same Id and its own
/// application list. A new template gets its own Id, by which an edited copy replaces it.
/// </summary>
public class AppCatalogTemplate
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Name { get; set; }

    public string Action { get; set; }

    public string FilePath { get; set; }

    public int Revision { get; set; }

    public DateTime Modified { get; set; }

    public List<ApplicationInfo> Applications { get; set; } = [];

    public AppCatalogTemplate Copy()
    {
        var copy = (AppCatalogTemplate)MemberwiseClone();
        copy.Applications = Applications?.ToList();
        return copy;
    }
}
