/*
 * Holds total and up-to-date app counts, plus an optional list of app names.
 */
using System.Collections.Generic;

namespace CyneRix.ClientApp.Models;

public class RegistryValuesUpdateCommand
{
    public int TotalApps { get; set; }
    public int UpToDateApps { get; set; }
    public IEnumerable<string>? AppNames { get; set; }
}
