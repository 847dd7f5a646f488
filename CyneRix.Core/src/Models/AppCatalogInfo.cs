/*
 * Pairs a catalog version with its application entries; either property may be null.
 */
namespace CyneRix.Core.Models;

public class AppCatalogInfo
{
    public Version? Version { get; set; }

    public IEnumerable<ApplicationInfo>? Applications { get; set; }
}
