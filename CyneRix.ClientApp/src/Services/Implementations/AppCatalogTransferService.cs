/*
 * Writes an app catalog (AppCatalogInfo: catalog version and its applications) to a JSON file and
 * reads one back; the catalog version is written as a plain "1.0.0.0" string.
 */
using System.IO;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyneRix.ClientApp.Services.Implementations;

public class AppCatalogTransferService : IAppCatalogTransferService
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        Formatting = Formatting.Indented,
        Converters = { new VersionConverter() }
    };

    public Task ExportAsync(string filePath, AppCatalogInfo content)
        => File.WriteAllTextAsync(filePath, JsonConvert.SerializeObject(content, Settings));

    public async Task<AppCatalogInfo> ImportAsync(string filePath)
        => JsonConvert.DeserializeObject<AppCatalogInfo>(await File.ReadAllTextAsync(filePath), Settings);
}
