using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyneRix.Core.Models;

/// <summary>
/// Kind of a catalog app; written by name in the catalog JSON.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ApplicationType
{
    Installer,
    Portable,
    Traditional
}
