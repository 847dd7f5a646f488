/*
 * Reads the release-info JSON ("updater.json") from the given URL into ReleaseInfo: the versions and
 * download URLs of the portable client for the production and preview channels.
 */
using System.Net.Http;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Models;
using Newtonsoft.Json;

namespace CyneRix.ClientApp.Services.Implementations;

public class ReleaseInfoProvider : IReleaseInfoProvider
{
    private static readonly HttpClient HttpClient = new();

    public async Task<ReleaseInfo> GetReleaseInfoAsync(string url)
    {
        var json = await HttpClient.GetStringAsync(url);
        return JsonConvert.DeserializeObject<ReleaseInfo>(json);
    }
}
