/*
 * Reads a Galtadex server over one shared HttpClient. GetLatestRelease asks GALTADEX_URL for a
 * package's latest release tag. GetPackageBuild downloads that tag's PKGBUILD from GIT_URL into a
 * folder, which FolderService.GetFiles does in that order.
 */
namespace kavman.Services;

using System.Text.Json;

/// <summary>
/// Reads package releases from the Galtadex release server.
/// </summary>
public class GaltadexService : IGaltadexService
{
    private static readonly HttpClient http = new();
    private readonly ISettingsService settings;

    public GaltadexService(ISettingsService settings)
    {
        this.settings = settings;
    }

    public string? GetLatestRelease(string package)
    {
        // a package without releases answers 404
        using var response = http.GetAsync(settings.GaltadexURL + package + "/releases/latest").Result;
        // Every failing status, not only 404, counts as no release, and the caller then falls back
        // to the AUR.
        if (!response.IsSuccessStatusCode)
            return null;
        using var release = JsonDocument.Parse(response.Content.ReadAsStringAsync().Result);
        return release.RootElement.GetProperty("tag_name").GetString();
    }

    public bool GetPackageBuild(string package, string tag, string destinationFolder)
    {
        using var response = http.GetAsync(settings.GitURL + package + "/releases/download/" + tag + "/PKGBUILD").Result;
        // The folder is created only once the download succeeded.
        if (!response.IsSuccessStatusCode)
            return false;
        Directory.CreateDirectory(destinationFolder);
        File.WriteAllText(Path.Combine(destinationFolder, "PKGBUILD"), response.Content.ReadAsStringAsync().Result);
        return true;
    }
}
