/*
 * Catalog record holding a metadata version, modification time text and its listed apps.
 */
using System.Collections.Generic;

namespace CyneRix.ClientApp.Services.Implementations;

public record AppsCatalogInfo(string MetadataVersion, string ModifiedDateTime, IEnumerable<AppInfo> Apps);
