/*
 * Queries the AUR RPC over one shared HttpClient, with v=5 put before each query. An info lookup
 * sends every package in one request as repeated arg[] parameters, naming each by its
 * AurNameOverrides entry if it has one. The JSON answer's Results are read case-insensitively
 * through the Web serializer defaults.
 */
namespace kavman.Services;

using System.Text.Json;
using kavman.Models;

/// <summary>
/// Asks the AUR's RPC, version 5, at AUR_RPC_URL.
/// </summary>
public class AurService : IAurService
{
    private static readonly HttpClient http = new();
    private readonly ISettingsService settings;

    public AurService(ISettingsService settings)
    {
        this.settings = settings;
    }

    public string GetVersion(Package package)
    {
        // An unknown package gives no result, so it reads as "N/A".
        return Info([package]).FirstOrDefault()?.Version ?? "N/A";
    }

    public IDictionary<string, string> GetVersions(IEnumerable<Package> packages)
    {
        // Keys are the names the AUR returns. With the override mine:theirs, the local package
        // mine comes back under theirs.
        return Info(packages).ToDictionary(r => r.Name, r => r.Version);
    }

    public IList<AurSearchResult> Search(string query)
    {
        return Ask("type=search&by=name-desc&arg=" + Uri.EscapeDataString(query))
            .Select(r => new AurSearchResult { Name = r.Name, Version = r.Version, Description = r.Description ?? "", NumVotes = r.NumVotes, OutOfDate = r.OutOfDate != null })
            .ToList();
    }

    private List<RpcResult> Info(IEnumerable<Package> packages)
    {
        var names = packages.Select(p => settings.AurNameOverrides.GetValueOrDefault(p.Name, p.Name));
        return Ask("type=info" + string.Concat(names.Select(n => "&arg[]=" + Uri.EscapeDataString(n))));
    }

    private List<RpcResult> Ask(string query)
    {
        // .Result blocks until the answer arrives, and a failing HTTP status makes GetStringAsync
        // throw.
        var json = http.GetStringAsync(settings.AurRpcURL + "?v=5&" + query).Result;
        return JsonSerializer.Deserialize<RpcAnswer>(json, new JsonSerializerOptions(JsonSerializerDefaults.Web))!.Results;
    }

    private record RpcAnswer(List<RpcResult> Results);

    private record RpcResult(string Name, string Version, string? Description, int NumVotes, long? OutOfDate);
}
