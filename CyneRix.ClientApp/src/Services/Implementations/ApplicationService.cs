/*
 * Fetches the app catalog: a GET of the catalog URL from the client configuration (key "Catalog:Url"),
 * with the secret passed in the "X-Catalog-Secret" header, read into ApplicationMetadata.
 */
using System.Net.Http;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace CyneRix.ClientApp.Services.Implementations;

public class ApplicationService : IApplicationService
{
    private static readonly HttpClient HttpClient = new();

    private readonly IConfiguration configuration;

    public ApplicationService(IConfiguration configuration)
    {
        this.configuration = configuration;
    }

    public async Task<ApplicationMetadata> GetApplicationMetadataAsync(string secret)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, configuration["Catalog:Url"]);
        request.Headers.Add("X-Catalog-Secret", secret);
        using var response = await HttpClient.SendAsync(request);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<ApplicationMetadata>(await response.Content.ReadAsStringAsync());
    }
}
