/*
 * Declares lookup of a package's latest release, which may be null, and download of a tagged
 * build.
 */
namespace kavman.Services;

public interface IGaltadexService
{
    string? GetLatestRelease(string package);

    bool GetPackageBuild(string package, string tag, string destinationFolder);
}
